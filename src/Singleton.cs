/*
 * Lazy<T> builds one shared T through its parameterless constructor when Instance is first read.
 */
using System;

namespace Ixvotor.Core.Common
{
    public class Singleton<T> where T: class, new()
    {
        protected static Lazy<T> _instance = new Lazy<T>();

        public static T Instance
        {
            get { return _instance.Value; }
        }
    }
}
