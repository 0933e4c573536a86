/*
 * Caches number-to-text conversions in static dictionaries that are never cleared. The int cache
 * starts with 0 to 100 and adds each new value asked for, and the float overload truncates first,
 * so 3.9 and -2.7 give 3 and -2. Float text has one decimal with commas turned into dots, so 2.5
 * reads 2.5 even under a comma culture.
 */
using System;
using System.Collections.Generic;

namespace SimpleUI
{public class IntToStringCacher
    {
        private static Dictionary<int, string> _cache;

        static IntToStringCacher()
        {
            _cache = new Dictionary<int, string>();

            for (int i = 0; i <= 100; i++)
            {
                _cache.Add(i, i.ToString());
            }
        }
        
        public static string GetString(int value)
        {
            if (_cache.ContainsKey(value) == false)
            {
                _cache.Add(value, value.ToString());
            }

            return _cache[value];
        }
        
        public static string GetString(float value)
        {
            return GetString((int) value);
        }
    }
    
    public class FloaToStringCacher
    { 
        private static Dictionary<float, string> _cache = new Dictionary<float, string>();
        
        public static string GetString(float value)
        {
            if (_cache.ContainsKey(value) == false)
            {
                _cache.Add(value, value.ToString("F1").Replace((",") ,"."));
            }

            return _cache[value];
        }
    }


}
