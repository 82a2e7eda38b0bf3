using System.Collections.Generic;

namespace IxdaRen.SwiftShadows.Internal {
	/// <summary>
	/// A dictionary that tells keys apart through the comparer it is given.
	/// </summary>
	public class ExposedDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
		public ExposedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) {
		}
	}
}
