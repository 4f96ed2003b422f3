namespace Localization {
    internal partial class ResourceStrings {
        
        internal static string ResourceString01 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19079), resourceCulture);
            }
        }
        
        internal static string ResourceString02 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19162), resourceCulture);
            }
        }
        
        internal static string ResourceString03 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19245), resourceCulture);
            }
        }
        
        internal static string ResourceString04 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19328), resourceCulture);
            }
        }
        
        internal static string ResourceString05 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19411), resourceCulture);
            }
        }
        
        internal static string ResourceString06 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19494), resourceCulture);
            }
        }
        
        internal static string ResourceString07 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19577), resourceCulture);
            }
        }
        
        internal static string ResourceString08 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19660), resourceCulture);
            }
        }
        
        internal static string ResourceString09 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19743), resourceCulture);
            }
        }
        
        internal static string ResourceString10 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19826), resourceCulture);
            }
        }
        
        internal static string ResourceString11 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19909), resourceCulture);
            }
        }
        
        internal static string ResourceString12 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(19992), resourceCulture);
            }
        }
        
        internal static string ResourceString13 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20075), resourceCulture);
            }
        }
        
        internal static string ResourceString14 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20158), resourceCulture);
            }
        }
        
        internal static string ResourceString15 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20241), resourceCulture);
            }
        }
        
        internal static string ResourceString16 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20324), resourceCulture);
            }
        }
        
        internal static string ResourceString17 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20407), resourceCulture);
            }
        }
        
        internal static string ResourceString18 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20490), resourceCulture);
            }
        }
        
        internal static string ResourceString19 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20573), resourceCulture);
            }
        }
        
        internal static string ResourceString20 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20656), resourceCulture);
            }
        }
        
        internal static string ResourceString21 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20739), resourceCulture);
            }
        }
        
        internal static string ResourceString22 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20822), resourceCulture);
            }
        }
        
        internal static string ResourceString23 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20905), resourceCulture);
            }
        }
        
        internal static string ResourceString24 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(20988), resourceCulture);
            }
        }
        
        internal static string ResourceString25 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21071), resourceCulture);
            }
        }
        
        internal static string ResourceString26 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21154), resourceCulture);
            }
        }
        
        internal static string ResourceString27 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21237), resourceCulture);
            }
        }
        
        internal static string ResourceString28 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21320), resourceCulture);
            }
        }
        
        internal static string ResourceString29 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21403), resourceCulture);
            }
        }
        
        internal static string ResourceString30 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21486), resourceCulture);
            }
        }
        
        internal static string ResourceString31 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21569), resourceCulture);
            }
        }
        
        internal static string ResourceString32 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21652), resourceCulture);
            }
        }
        
        internal static string ResourceString33 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21735), resourceCulture);
            }
        }
        
        internal static string ResourceString34 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21818), resourceCulture);
            }
        }
        
        internal static string ResourceString35 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21901), resourceCulture);
            }
        }
        
        internal static string ResourceString36 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(21984), resourceCulture);
            }
        }
        
        internal static string ResourceString37 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22067), resourceCulture);
            }
        }
        
        internal static string ResourceString38 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22150), resourceCulture);
            }
        }
        
        internal static string ResourceString39 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22233), resourceCulture);
            }
        }
        
        internal static string ResourceString40 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22316), resourceCulture);
            }
        }
        
        internal static string ResourceString41 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22399), resourceCulture);
            }
        }
        
        internal static string ResourceString42 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22482), resourceCulture);
            }
        }
        
        internal static string ResourceString43 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22565), resourceCulture);
            }
        }
        
        internal static string ResourceString44 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22648), resourceCulture);
            }
        }
        
        internal static string ResourceString45 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22731), resourceCulture);
            }
        }
        
        internal static string ResourceString46 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22814), resourceCulture);
            }
        }
        
        internal static string ResourceString47 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22897), resourceCulture);
            }
        }
        
        internal static string ResourceString48 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(22980), resourceCulture);
            }
        }
        
        internal static string ResourceString49 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23063), resourceCulture);
            }
        }
        
        internal static string ResourceString50 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23146), resourceCulture);
            }
        }
        
        internal static string ResourceString51 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23229), resourceCulture);
            }
        }
        
        internal static string ResourceString52 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23312), resourceCulture);
            }
        }
        
        internal static string ResourceString53 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23395), resourceCulture);
            }
        }
        
        internal static string ResourceString54 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23478), resourceCulture);
            }
        }
        
        internal static string ResourceString55 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23561), resourceCulture);
            }
        }
        
        internal static string ResourceString56 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23644), resourceCulture);
            }
        }
        
        internal static string ResourceString57 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23727), resourceCulture);
            }
        }
        
        internal static string ResourceString58 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23810), resourceCulture);
            }
        }
        
        internal static string ResourceString59 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23893), resourceCulture);
            }
        }
        
        internal static string ResourceString60 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(23976), resourceCulture);
            }
        }
        
        internal static string ResourceString61 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24059), resourceCulture);
            }
        }
        
        internal static string ResourceString62 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24142), resourceCulture);
            }
        }
        
        internal static string ResourceString63 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24225), resourceCulture);
            }
        }
        
        internal static string ResourceString64 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24308), resourceCulture);
            }
        }
        
        internal static string ResourceString65 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24391), resourceCulture);
            }
        }
        
        internal static string ResourceString66 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24474), resourceCulture);
            }
        }
        
        internal static string ResourceString67 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24557), resourceCulture);
            }
        }
        
        internal static string ResourceString68 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24640), resourceCulture);
            }
        }
        
        internal static string ResourceString69 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24723), resourceCulture);
            }
        }
        
        internal static string ResourceString70 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24806), resourceCulture);
            }
        }
        
        internal static string ResourceString71 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24889), resourceCulture);
            }
        }
        
        internal static string ResourceString72 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(24972), resourceCulture);
            }
        }
        
        internal static string ResourceString73 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(25055), resourceCulture);
            }
        }
        
        internal static string ResourceString74 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(25138), resourceCulture);
            }
        }
        
        internal static string ResourceString75 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(25221), resourceCulture);
            }
        }
        
        internal static string ResourceString76 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(25304), resourceCulture);
            }
        }
        
        internal static string ResourceString77 {
            get {
                return ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(25387), resourceCulture);
            }
        }
    }
}
