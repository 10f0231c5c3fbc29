/*
 * A DataStream that also carries references to engine objects (prefabs, assets): an object is kept
 * in the list that travels beside the bytes, and the stream holds only its index in that list
 * (-1 for null). The tutorial commands keep their screens and texts this way.
 */
using System.Collections.Generic;
using System.IO;

namespace aldetor.util
{
    public class DatastreamWithObjects : DataStream
    {
        private readonly List<UnityEngine.Object> objects;

        public DatastreamWithObjects(Stream _stream, List<UnityEngine.Object> _objects) : base(_stream)
        {
            objects = _objects;
        }

        public void Write(UnityEngine.Object _object)
        {
            if (_object == null)
            {
                Write(-1);
                return;
            }
            objects.Add(_object);
            Write(objects.Count - 1);
        }

        public UnityEngine.Object ReadObject()
        {
            int idx = ReadInt();
            if (idx < 0)
            {
                return null;
            }
            return objects[idx];
        }
    }
}
