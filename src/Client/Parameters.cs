/*
 * Fluent builder for query parameters where each key's values are joined by semicolons, e.g.
 * ThenAdd("a", "x", "y") stores "x;y"; a repeated key throws, as Dictionary.Add does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Device.UcOne.Client {
    public class Parameters : Dictionary<string, string> {
        public static Parameters BeginAdd(string key, params string[] value){
            return new Parameters().ThenAdd(key, value);
        }
        public Parameters ThenAdd(string key, params string[] value){
            Add(key, String.Join(";", value));

            return this;
        }
    }
}
