// Stand-in for Unity's networking (UnityEngine.Networking): a single-player host that is the
// server, and a byte writer and reader for state serialization. Objects travel by instance id.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>True on the host (single player); can be set off to act as a client.</summary>
        public static bool active { get; set; } = true;

        internal static readonly Dictionary<int, GameObject> objects = new Dictionary<int, GameObject>();

        public static GameObject FindLocalObject(int id) => objects.TryGetValue(id, out GameObject go) && go ? go : null;
    }

    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public byte[] ToArray() => stream.ToArray();

        public void Write(bool value) => writer.Write(value);
        public void Write(byte value) => writer.Write(value);
        public void Write(int value) => writer.Write(value);

        public void Write(Vector3 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public void Write(GameObject value)
        {
            int id = value ? value.GetInstanceID() : 0;
            if (value) NetworkServer.objects[id] = value;
            writer.Write(id);
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public bool ReadBoolean() => reader.ReadBoolean();
        public byte ReadByte() => reader.ReadByte();
        public int ReadInt32() => reader.ReadInt32();
        public Vector3 ReadVector3() => new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        public GameObject ReadGameObject() => NetworkServer.FindLocalObject(reader.ReadInt32());
    }
}
