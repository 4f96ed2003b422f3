/*
 * Exposes 77 read-only static string properties on ResourceStrings, each resolving a localized
 * text each time it is read. Every getter runs the same chain. It asks
 * ResourceManagerProvider.GetResourceManager() for a manager, turns a fixed integer into a
 * resource name through ResourceKeyMap.GetKey, and passes that name with the shared
 * resourceCulture to GetString. No result is stored, so each read repeats the whole chain and uses
 * whatever resourceCulture holds at that moment. The integer literals start at 38252 and rise by
 * exactly 83 per property, with no gaps or repeats.
 */
using System.Text;

namespace Localization
{
	internal partial class ResourceStrings
	{

		/// <summary>
		/// C# evaluates this chain left to right on every read: GetResourceManager() is called
		/// first, then GetKey(38252) produces the name, and only then is resourceCulture read. Any
		/// exception thrown by these calls reaches the caller, since nothing here catches it.
		/// </summary>
		internal static string StringResource01 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38252), resourceCulture);

				/// <summary>
				/// Same chain as the property above with the literal moved up by 83, so 38252 + 83
				/// = 38335; only the integer differs between properties. There is no setter, so
				/// callers can read these values but never assign them.
				/// </summary>
				internal static string StringResource02 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38335), resourceCulture);

				internal static string StringResource03 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38418), resourceCulture);

				internal static string StringResource04 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38501), resourceCulture);

				internal static string StringResource05 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38584), resourceCulture);

				internal static string StringResource06 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38667), resourceCulture);

				internal static string StringResource07 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38750), resourceCulture);

				internal static string StringResource08 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38833), resourceCulture);

				internal static string StringResource09 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38916), resourceCulture);

				/// <summary>
				/// The literal for StringResourceN is 38252 + 83 × (N − 1); for N = 10 that is
				/// 38252 + 9 × 83 = 38252 + 747 = 38999, the value passed here.
				/// </summary>
				internal static string StringResource10 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38999), resourceCulture);

				internal static string StringResource11 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39082), resourceCulture);

				internal static string StringResource12 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39165), resourceCulture);

				internal static string StringResource13 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39248), resourceCulture);

				internal static string StringResource14 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39331), resourceCulture);

				internal static string StringResource15 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39414), resourceCulture);

				internal static string StringResource16 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39497), resourceCulture);

				internal static string StringResource17 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39580), resourceCulture);

				internal static string StringResource18 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39663), resourceCulture);

				internal static string StringResource19 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39746), resourceCulture);

				/// <summary>
				/// For N = 20 the formula gives 38252 + 19 × 83 = 38252 + 1577 = 39829. The numeric
				/// suffix in a property's name and its literal are tied only by this pattern;
				/// nothing in the code checks that they agree.
				/// </summary>
				internal static string StringResource20 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39829), resourceCulture);

				internal static string StringResource21 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39912), resourceCulture);

				internal static string StringResource22 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(39995), resourceCulture);

				internal static string StringResource23 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40078), resourceCulture);

				internal static string StringResource24 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40161), resourceCulture);

				internal static string StringResource25 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40244), resourceCulture);

				internal static string StringResource26 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40327), resourceCulture);

				internal static string StringResource27 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40410), resourceCulture);

				internal static string StringResource28 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40493), resourceCulture);

				internal static string StringResource29 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40576), resourceCulture);

				/// <summary>
				/// For N = 30: 38252 + 29 × 83 = 38252 + 2407 = 40659. The text is fetched on each
				/// access rather than cached, so a caller reading the same property in a loop
				/// repeats the manager lookup, the key mapping and the GetString call every time.
				/// </summary>
				internal static string StringResource30 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40659), resourceCulture);

				internal static string StringResource31 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40742), resourceCulture);

				internal static string StringResource32 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40825), resourceCulture);

				internal static string StringResource33 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40908), resourceCulture);

				internal static string StringResource34 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(40991), resourceCulture);

				internal static string StringResource35 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41074), resourceCulture);

				internal static string StringResource36 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41157), resourceCulture);

				internal static string StringResource37 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41240), resourceCulture);

				internal static string StringResource38 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41323), resourceCulture);

				internal static string StringResource39 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41406), resourceCulture);

				/// <summary>
				/// For N = 40: 38252 + 39 × 83 = 38252 + 3237 = 41489. The value returned is
				/// whatever GetString yields, passed through unchanged; no formatting, trimming or
				/// substitution happens in this class.
				/// </summary>
				internal static string StringResource40 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41489), resourceCulture);

				internal static string StringResource41 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41572), resourceCulture);

				internal static string StringResource42 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41655), resourceCulture);

				internal static string StringResource43 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41738), resourceCulture);

				internal static string StringResource44 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41821), resourceCulture);

				internal static string StringResource45 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41904), resourceCulture);

				internal static string StringResource46 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(41987), resourceCulture);

				internal static string StringResource47 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42070), resourceCulture);

				internal static string StringResource48 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42153), resourceCulture);

				internal static string StringResource49 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42236), resourceCulture);

				/// <summary>
				/// For N = 50: 38252 + 49 × 83 = 38252 + 4067 = 42319. Every property reads the
				/// same resourceCulture, so changing that one value switches the culture used by
				/// all 77 lookups on their next read.
				/// </summary>
				internal static string StringResource50 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42319), resourceCulture);

				internal static string StringResource51 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42402), resourceCulture);

				internal static string StringResource52 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42485), resourceCulture);

				internal static string StringResource53 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42568), resourceCulture);

				internal static string StringResource54 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42651), resourceCulture);

				internal static string StringResource55 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42734), resourceCulture);

				internal static string StringResource56 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42817), resourceCulture);

				internal static string StringResource57 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42900), resourceCulture);

				internal static string StringResource58 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(42983), resourceCulture);

				internal static string StringResource59 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43066), resourceCulture);

				/// <summary>
				/// For N = 60: 38252 + 59 × 83 = 38252 + 4897 = 43149. Reordering these
				/// declarations would not change any result, since each getter depends only on its
				/// own literal and the shared culture.
				/// </summary>
				internal static string StringResource60 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43149), resourceCulture);

				internal static string StringResource61 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43232), resourceCulture);

				internal static string StringResource62 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43315), resourceCulture);

				internal static string StringResource63 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43398), resourceCulture);

				internal static string StringResource64 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43481), resourceCulture);

				internal static string StringResource65 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43564), resourceCulture);

				internal static string StringResource66 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43647), resourceCulture);

				internal static string StringResource67 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43730), resourceCulture);

				internal static string StringResource68 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43813), resourceCulture);

				internal static string StringResource69 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43896), resourceCulture);

				/// <summary>
				/// For N = 70: 38252 + 69 × 83 = 38252 + 5727 = 43979. Property names are
				/// zero-padded to two digits, so sorting them by name puts them in the same order
				/// as their literals.
				/// </summary>
				internal static string StringResource70 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(43979), resourceCulture);

				internal static string StringResource71 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44062), resourceCulture);

				internal static string StringResource72 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44145), resourceCulture);

				internal static string StringResource73 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44228), resourceCulture);

				internal static string StringResource74 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44311), resourceCulture);

				internal static string StringResource75 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44394), resourceCulture);

				internal static string StringResource76 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44477), resourceCulture);

				/// <summary>
				/// This is the last property, N = 77: 38252 + 76 × 83 = 38252 + 6308 = 44560, the
				/// largest literal used. Across the 77 properties the literals run from 38252 to
				/// 44560 in even steps of 83.
				/// </summary>
				internal static string StringResource77 => ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(44560), resourceCulture);
                              		
	}


}
