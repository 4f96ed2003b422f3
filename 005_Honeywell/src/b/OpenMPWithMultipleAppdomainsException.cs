/*
 * Serializable exception type that adds nothing beyond its two constructors.
 */
using System;
using System.Runtime.Serialization;
using b;

namespace b
{
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		/// <summary>
		/// Deserialization constructor, which serialization needs for a [Serializable] exception.
		/// </summary>
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
