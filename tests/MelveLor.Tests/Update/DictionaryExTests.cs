/*
 * Checks the dictionary helpers. Set overwrites an existing key and Get gives the value type's
 * default for a missing key. GetOrAdd returns a stored value without calling its func.
 */
using System.Collections.Generic;
using Selvania.Common;
using Xunit;

namespace MelveLor.Tests.Update {
    public class DictionaryExTests {
        [Fact]
        public void Set_overwrites_Get_defaults_and_GetOrAdd_calls_its_func_only_for_a_missing_key() {
            var dic = new Dictionary<string, int>();
            dic.Set("a", 1);
            dic.Set("a", 2);
            Assert.Equal(2, dic["a"]);
            Assert.Equal(0, dic.Get("missing"));

            var calls = 0;
            Assert.Equal(2, dic.GetOrAdd("a", k => { calls++; return 9; }));
            Assert.Equal(7, dic.GetOrAdd("b", k => { calls++; return 7; }));
            // Only the missing key "b" called the func.
            Assert.Equal(1, calls);
            Assert.Equal(7, dic["b"]);
        }
    }
}
