namespace MITANIA.FrontEnd {
    /// <summary>
    ///   A strongly-typed resource class for Resource1.resx: the product name and the placeholder
    ///   pictures data entry shows for an empty photo, signature or smart card field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resource1() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MITANIA.FrontEnd.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        private static global::System.Drawing.Bitmap GetBitmap(string name) {
            return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream((byte[])ResourceManager.GetObject(name)));
        }
        
        internal static global::System.Drawing.Bitmap noimg {
            get { return GetBitmap("noimg"); }
        }
        
        internal static global::System.Drawing.Bitmap photo {
            get { return GetBitmap("photo"); }
        }
        
        internal static global::System.Drawing.Bitmap signature {
            get { return GetBitmap("signature"); }
        }
        
        internal static global::System.Drawing.Bitmap smartcard {
            get { return GetBitmap("smartcard"); }
        }
        
        internal static string SoftwareName {
            get { return ResourceManager.GetString("SoftwareName"); }
        }
    }
}
