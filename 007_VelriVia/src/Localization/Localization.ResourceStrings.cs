/*
 * Exposes a run of read-only static string properties on the ResourceStrings partial class, each
 * of which looks up one localized string at the moment it is read. Every getter takes the same
 * path. It turns a fixed integer into a resource name through ResourceKeyMap.GetKey, asks the
 * object returned by ResourceManagerProvider.GetResourceManager for the string under that name,
 * and passes the class's shared resourceCulture field as the culture. The properties are
 * expression-bodied, so nothing is cached here, and a change to resourceCulture is seen by the
 * next read of any property. They share no other state and can be read in any order.
 */
namespace Localization
{
    internal partial class ResourceStrings
    {
        /// <summary>
        /// The integer passed to GetKey is the only thing that differs between getters. 31861
        /// starts the series, and each following property adds 83 while its name number adds 10, so
        /// ResourceTextN with N = 12 + 10k uses the key 31861 + 83k.
        /// </summary>
        internal static string ResourceText012 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(31861), resourceCulture);

        /// <summary>
        /// ResourceText022 is k = 1 in that rule, so 31861 + 83 = 31944. Changing this number
        /// changes which resource string the property returns, because the name plays no part in
        /// the lookup.
        /// </summary>
        internal static string ResourceText022 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(31944), resourceCulture);

        internal static string ResourceText032 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32027), resourceCulture);

        internal static string ResourceText042 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32110), resourceCulture);

        internal static string ResourceText052 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32193), resourceCulture);

        /// <summary>
        /// Each getter calls GetResourceManager again on every read instead of keeping a reference,
        /// so whatever the provider hands back at that moment is the object that gets queried.
        /// </summary>
        internal static string ResourceText062 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32276), resourceCulture);

        internal static string ResourceText072 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32359), resourceCulture);

        internal static string ResourceText082 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32442), resourceCulture);

        internal static string ResourceText092 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32525), resourceCulture);

        internal static string ResourceText102 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32608), resourceCulture);

        internal static string ResourceText112 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32691), resourceCulture);

        /// <summary>
        /// ResourceText122 is k = 11: 11 × 83 = 913, and 31861 + 913 = 32774, which matches the
        /// argument here. The same formula lets a maintainer confirm any getter's key from its name
        /// alone.
        /// </summary>
        internal static string ResourceText122 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32774), resourceCulture);

        internal static string ResourceText132 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32857), resourceCulture);

        internal static string ResourceText142 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(32940), resourceCulture);

        internal static string ResourceText152 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33023), resourceCulture);

        internal static string ResourceText162 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33106), resourceCulture);

        internal static string ResourceText172 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33189), resourceCulture);

        internal static string ResourceText182 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33272), resourceCulture);

        /// <summary>
        /// Adjacent properties are independent. Reading ResourceText192 does not touch
        /// ResourceText182's key or result, so a property can be added, removed or moved without
        /// affecting the others, as long as each keeps its own number.
        /// </summary>
        internal static string ResourceText192 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33355), resourceCulture);

        internal static string ResourceText202 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33438), resourceCulture);

        /// <summary>
        /// The property name carries no key. Renaming a property leaves its lookup unchanged, while
        /// editing the integer switches it to a different resource entry.
        /// </summary>
        internal static string ResourceText212 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33521), resourceCulture);

        internal static string ResourceText222 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33604), resourceCulture);

        internal static string ResourceText232 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33687), resourceCulture);

        internal static string ResourceText242 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33770), resourceCulture);

        internal static string ResourceText252 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33853), resourceCulture);

        internal static string ResourceText262 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(33936), resourceCulture);

        internal static string ResourceText272 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34019), resourceCulture);

        internal static string ResourceText282 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34102), resourceCulture);

        internal static string ResourceText292 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34185), resourceCulture);

        /// <summary>
        /// Every property passes the same resourceCulture field as the culture argument, so all of
        /// these strings follow one culture setting together, and there is no way to choose a
        /// culture per property.
        /// </summary>
        internal static string ResourceText302 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34268), resourceCulture);

        internal static string ResourceText312 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34351), resourceCulture);

        internal static string ResourceText322 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34434), resourceCulture);

        internal static string ResourceText332 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34517), resourceCulture);

        /// <summary>
        /// ResourceText342 is k = 33: 33 × 83 = 2739, and 31861 + 2739 gives 34600.
        /// </summary>
        internal static string ResourceText342 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34600), resourceCulture);

        internal static string ResourceText352 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34683), resourceCulture);

        internal static string ResourceText362 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34766), resourceCulture);

        internal static string ResourceText372 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34849), resourceCulture);

        internal static string ResourceText382 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(34932), resourceCulture);

        internal static string ResourceText392 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35015), resourceCulture);

        /// <summary>
        /// ResourceText402 sits at k = 39, giving 31861 + 39 × 83 = 31861 + 3237 = 35098.
        /// </summary>
        internal static string ResourceText402 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35098), resourceCulture);

        internal static string ResourceText412 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35181), resourceCulture);

        internal static string ResourceText422 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35264), resourceCulture);

        internal static string ResourceText432 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35347), resourceCulture);

        internal static string ResourceText442 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35430), resourceCulture);

        internal static string ResourceText452 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35513), resourceCulture);

        internal static string ResourceText462 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35596), resourceCulture);

        internal static string ResourceText472 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35679), resourceCulture);

        internal static string ResourceText482 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35762), resourceCulture);

        /// <summary>
        /// Whatever GetString yields is returned unchanged. This class adds no formatting, trimming
        /// or fallback text, so callers receive the looked-up value exactly as the resource lookup
        /// produced it.
        /// </summary>
        internal static string ResourceText492 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35845), resourceCulture);

        internal static string ResourceText502 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(35928), resourceCulture);

        internal static string ResourceText512 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36011), resourceCulture);

        internal static string ResourceText522 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36094), resourceCulture);

        internal static string ResourceText532 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36177), resourceCulture);

        internal static string ResourceText542 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36260), resourceCulture);

        internal static string ResourceText552 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36343), resourceCulture);

        internal static string ResourceText562 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36426), resourceCulture);

        internal static string ResourceText572 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36509), resourceCulture);

        internal static string ResourceText582 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36592), resourceCulture);

        internal static string ResourceText592 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36675), resourceCulture);

        /// <summary>
        /// A lookup runs on every read, so code that uses the same string many times in a loop
        /// repeats a GetKey call and a GetString call each time. Holding the result in a local only
        /// gives the same answer if resourceCulture does not change in between.
        /// </summary>
        internal static string ResourceText602 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36758), resourceCulture);

        internal static string ResourceText612 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36841), resourceCulture);

        internal static string ResourceText622 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(36924), resourceCulture);

        internal static string ResourceText632 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37007), resourceCulture);

        internal static string ResourceText642 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37090), resourceCulture);

        internal static string ResourceText652 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37173), resourceCulture);

        internal static string ResourceText662 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37256), resourceCulture);

        internal static string ResourceText672 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37339), resourceCulture);

        internal static string ResourceText682 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37422), resourceCulture);

        internal static string ResourceText692 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37505), resourceCulture);

        /// <summary>
        /// ResourceText702 is k = 69: 69 × 83 = 5727, and 31861 + 5727 = 37588.
        /// </summary>
        internal static string ResourceText702 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37588), resourceCulture);

        internal static string ResourceText712 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37671), resourceCulture);

        internal static string ResourceText722 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37754), resourceCulture);

        internal static string ResourceText732 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37837), resourceCulture);

        internal static string ResourceText742 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(37920), resourceCulture);

        internal static string ResourceText752 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38003), resourceCulture);

        internal static string ResourceText762 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38086), resourceCulture);

        /// <summary>
        /// This is the last property of the series, which holds 77 properties from ResourceText012
        /// to ResourceText772. Here k = 76, so 31861 + 76 × 83 = 31861 + 6308 = 38169, the argument
        /// shown.
        /// </summary>
        internal static string ResourceText772 =>
            ResourceManagerProvider.GetResourceManager().GetString(ResourceKeyMap.GetKey(38169), resourceCulture);
    }
}
