/*
 * An 8-byte value type marked as a native C++ class for std::exception_ptr. Its copy and
 * destruction steps pass raw pointers to native helper functions.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using std;

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct exception_ptr
	{
		[SpecialName]
		public unsafe static void CopyConstruct(exception_ptr* __that, exception_ptr* _That)
		{
			// Both struct addresses go to the native copy helper, in the order received.
			NativeModule.__ExceptionPtrCopy((void*)__that, (void*)_That);
		}

		[SpecialName]
		public unsafe static void Destruct(exception_ptr* __that)
		{
			// Releases whatever the native helper tracks for this instance.
			NativeModule.__ExceptionPtrDestroy((void*)__that);
		}
	}
}
