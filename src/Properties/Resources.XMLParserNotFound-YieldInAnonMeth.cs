/*
 * Exposes two message strings, each fetched by key from ResourceManager for resourceCulture on
 * every read, so no value is cached here.
 */
namespace pelnorex.Properties {
    internal partial class Resources {
        
        internal static string CSCSTR_XMLParserNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_XMLParserNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_YieldInAnonMeth {
            get {
                return ResourceManager.GetString("CSCSTR_YieldInAnonMeth", resourceCulture);
            }
        }
    }
}
