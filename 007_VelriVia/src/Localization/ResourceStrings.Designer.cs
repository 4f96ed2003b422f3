namespace Localization {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class ResourceStrings {
        
        internal static string LocalizedText6214 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6214), resourceCulture);
            }
        }
        
        internal static string LocalizedText6297 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6297), resourceCulture);
            }
        }
        
        internal static string LocalizedText6380 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6380), resourceCulture);
            }
        }
        
        internal static string LocalizedText6463 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6463), resourceCulture);
            }
        }
        
        internal static string LocalizedText6546 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6546), resourceCulture);
            }
        }
        
        internal static string LocalizedText6629 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6629), resourceCulture);
            }
        }
        
        internal static string LocalizedText6712 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6712), resourceCulture);
            }
        }
        
        internal static string LocalizedText6795 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6795), resourceCulture);
            }
        }
        
        internal static string LocalizedText6878 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6878), resourceCulture);
            }
        }
        
        internal static string LocalizedText6961 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(6961), resourceCulture);
            }
        }
        
        internal static string LocalizedText7044 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7044), resourceCulture);
            }
        }
        
        internal static string LocalizedText7127 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7127), resourceCulture);
            }
        }
        
        internal static string LocalizedText7210 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7210), resourceCulture);
            }
        }
        
        internal static string LocalizedText7293 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7293), resourceCulture);
            }
        }
        
        internal static string LocalizedText7376 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7376), resourceCulture);
            }
        }
        
        internal static string LocalizedText7459 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7459), resourceCulture);
            }
        }
        
        internal static string LocalizedText7542 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7542), resourceCulture);
            }
        }
        
        internal static string LocalizedText7625 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7625), resourceCulture);
            }
        }
        
        internal static string LocalizedText7708 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7708), resourceCulture);
            }
        }
        
        internal static string LocalizedText7791 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7791), resourceCulture);
            }
        }
        
        internal static string LocalizedText7874 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7874), resourceCulture);
            }
        }
        
        internal static string LocalizedText7957 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(7957), resourceCulture);
            }
        }
        
        internal static string LocalizedText8040 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8040), resourceCulture);
            }
        }
        
        internal static string LocalizedText8123 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8123), resourceCulture);
            }
        }
        
        internal static string LocalizedText8206 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8206), resourceCulture);
            }
        }
        
        internal static string LocalizedText8289 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8289), resourceCulture);
            }
        }
        
        internal static string LocalizedText8372 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8372), resourceCulture);
            }
        }
        
        internal static string LocalizedText8455 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8455), resourceCulture);
            }
        }
        
        internal static string LocalizedText8538 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8538), resourceCulture);
            }
        }
        
        internal static string LocalizedText8621 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8621), resourceCulture);
            }
        }
        
        internal static string LocalizedText8704 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8704), resourceCulture);
            }
        }
        
        internal static string LocalizedText8787 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8787), resourceCulture);
            }
        }
        
        internal static string LocalizedText8870 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8870), resourceCulture);
            }
        }
        
        internal static string LocalizedText8953 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(8953), resourceCulture);
            }
        }
        
        internal static string LocalizedText9036 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9036), resourceCulture);
            }
        }
        
        internal static string LocalizedText9119 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9119), resourceCulture);
            }
        }
        
        internal static string LocalizedText9202 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9202), resourceCulture);
            }
        }
        
        internal static string LocalizedText9285 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9285), resourceCulture);
            }
        }
        
        internal static string LocalizedText9368 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9368), resourceCulture);
            }
        }
        
        internal static string LocalizedText9451 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9451), resourceCulture);
            }
        }
        
        internal static string LocalizedText9534 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9534), resourceCulture);
            }
        }
        
        internal static string LocalizedText9617 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9617), resourceCulture);
            }
        }
        
        internal static string LocalizedText9700 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9700), resourceCulture);
            }
        }
        
        internal static string LocalizedText9783 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9783), resourceCulture);
            }
        }
        
        internal static string LocalizedText9866 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9866), resourceCulture);
            }
        }
        
        internal static string LocalizedText9949 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(9949), resourceCulture);
            }
        }
        
        internal static string LocalizedText10032 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10032), resourceCulture);
            }
        }
        
        internal static string LocalizedText10115 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10115), resourceCulture);
            }
        }
        
        internal static string LocalizedText10198 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10198), resourceCulture);
            }
        }
        
        internal static string LocalizedText10281 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10281), resourceCulture);
            }
        }
        
        internal static string LocalizedText10364 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10364), resourceCulture);
            }
        }
        
        internal static string LocalizedText10447 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10447), resourceCulture);
            }
        }
        
        internal static string LocalizedText10530 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10530), resourceCulture);
            }
        }
        
        internal static string LocalizedText10613 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10613), resourceCulture);
            }
        }
        
        internal static string LocalizedText10696 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10696), resourceCulture);
            }
        }
        
        internal static string LocalizedText10779 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10779), resourceCulture);
            }
        }
        
        internal static string LocalizedText10862 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10862), resourceCulture);
            }
        }
        
        internal static string LocalizedText10945 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(10945), resourceCulture);
            }
        }
        
        internal static string LocalizedText11028 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11028), resourceCulture);
            }
        }
        
        internal static string LocalizedText11111 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11111), resourceCulture);
            }
        }
        
        internal static string LocalizedText11194 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11194), resourceCulture);
            }
        }
        
        internal static string LocalizedText11277 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11277), resourceCulture);
            }
        }
        
        internal static string LocalizedText11360 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11360), resourceCulture);
            }
        }
        
        internal static string LocalizedText11443 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11443), resourceCulture);
            }
        }
        
        internal static string LocalizedText11526 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11526), resourceCulture);
            }
        }
        
        internal static string LocalizedText11609 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11609), resourceCulture);
            }
        }
        
        internal static string LocalizedText11692 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11692), resourceCulture);
            }
        }
        
        internal static string LocalizedText11775 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11775), resourceCulture);
            }
        }
        
        internal static string LocalizedText11858 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11858), resourceCulture);
            }
        }
        
        internal static string LocalizedText11941 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(11941), resourceCulture);
            }
        }
        
        internal static string LocalizedText12024 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12024), resourceCulture);
            }
        }
        
        internal static string LocalizedText12107 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12107), resourceCulture);
            }
        }
        
        internal static string LocalizedText12190 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12190), resourceCulture);
            }
        }
        
        internal static string LocalizedText12273 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12273), resourceCulture);
            }
        }
        
        internal static string LocalizedText12356 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12356), resourceCulture);
            }
        }
        
        internal static string LocalizedText12439 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12439), resourceCulture);
            }
        }
        
        internal static string LocalizedText12522 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(12522), resourceCulture);
            }
        }
    }
}
