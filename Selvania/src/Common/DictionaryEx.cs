/*
 * Extension methods on Dictionary that add or overwrite a value, read a value with a default for a
 * missing key, or compute and add a value on a miss.
 */
using System;
using System.Collections.Generic;

namespace Selvania.Common {
	public static class DictionaryEx {
		public static void Set<T1, T2>(this Dictionary<T1, T2> dic, T1 key, T2 value) {
			if (dic.ContainsKey(key)) {
				dic[key] = value;
			} else {
				dic.Add(key, value);
			}
		}

		public static T2 Get<T1, T2>(this Dictionary<T1, T2> dic, T1 key) {
			if (dic.ContainsKey(key)) {
				return dic[key];
			} else {
				// A missing key gives null or zero instead of the KeyNotFoundException the indexer
				// would throw.
				return default(T2);
			}
		}

		public static T2 GetOrAdd<T1, T2>(this Dictionary<T1, T2> dic, T1 key, Func<T1, T2> func) {
			if (dic.ContainsKey(key)) {
				return dic[key];
			} else {
				// func runs only on a miss, so an existing value is never recomputed.
				var value = func(key);
				dic.Add(key, value);
				return value;
			}
		}
	}
}
