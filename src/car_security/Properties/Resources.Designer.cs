namespace car_security.Properties {
    /// <summary>
    ///   Egy erősen gépelt erőforrásosztály a lokalizált sztringek stb. kereséséhez.
    /// </summary>
    // Ezt az osztályt a StronglyTypedResourceBuilder automatikusan hozza létre
    // a ResGen vagy a Visual Studio eszközzel.
    // A tagok hozzáadásához vagy eltávolításához szerkessze a .ResX fájlt, majd futtassa újból a ResGen
    // a következő parancs használatával: ResGen vagy Visual Studio.
    // A módosításoknak hatással kell lenniük erre a fájlra: ResGen -str RESXFILE elérési út
    // vagy szerkessze a VS projektet úgy, hogy az automatikus létrehozási folyamat újból lefusson.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Visszaadja a gyorsítótárban tárolt ResourceManager példányt, amit ez az osztály használ.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("car_security.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Felülbírálja az aktuális szál CurrentUICulture tulajdonságát az összes
        ///   erőforrás-kezelési hozzárendeléséhez, amelyhez ez az erősen gépelt erőforrásosztály van társítva.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream cardoor_lock_l {
            get {
                return ResourceManager.GetStream("cardoor_lock_l", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream close_beep {
            get {
                return ResourceManager.GetStream("close_beep", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream open_beep {
            get {
                return ResourceManager.GetStream("open_beep", resourceCulture);
            }
        }
    }
}
