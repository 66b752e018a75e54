/*
 * Pathfinding contracts sit beside static network serializers for game structs. The interfaces
 * declare node enumeration, funnel corridor building, linecasts, area updates and a pool hook.
 * GeneratedNetworkCode writes Vector2i, DropProperties, TileConfig, PlayerInfo and arrays of
 * strings or TileConfig to a NetworkWriter, and rebuilds them from a NetworkReader. Each read
 * method must consume fields in exactly the order its write method emits them, because the stream
 * carries no field names. Arrays are prefixed with a ushort count.
 */
using Pathfinding.Util;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pathfinding {
    public delegate void GraphNodeDelegate(GraphNode node);
    public delegate bool GraphNodeDelegateCancelable(GraphNode node);

    public interface INavmesh {
        void GetNodes(GraphNodeDelegateCancelable del);
    }

    public interface IFunnelGraph {
        void BuildFunnelCorridor(System.Collections.Generic.List<GraphNode> path, int sIndex, int eIndex, System.Collections.Generic.List<Vector3> left, System.Collections.Generic.List<Vector3> right);

        void AddPortal(GraphNode n1, GraphNode n2, System.Collections.Generic.List<Vector3> left, System.Collections.Generic.List<Vector3> right);
    }

    public interface IRaycastableGraph {
        bool Linecast(Vector3 start, Vector3 end);

        bool Linecast(Vector3 start, Vector3 end, GraphNode hint);

        bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);

        bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, System.Collections.Generic.List<GraphNode> trace);
    }

    /// <summary>
    /// CanUpdateAsync answers with a GraphUpdateThreading value. That value's summaries split the
    /// calls between Unity's thread and a separate one.
    /// </summary>
    public interface IUpdatableGraph {
        void UpdateArea(GraphUpdateObject o);

        void UpdateAreaInit(GraphUpdateObject o);

        GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);
    }
}

namespace Pathfinding.Util {
    public interface IAstarPooledObject {
        void OnEnterPool();
    }
}

namespace Unity {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class GeneratedNetworkCode {
        /// <summary>
        /// Each coordinate goes out through a uint cast in packed form and comes back through an
        /// int cast, so negative values survive. For example, -1 is sent as 4294967295, which takes
        /// more bytes than a small positive value, and reads back as -1.
        /// </summary>
        public static WorldGeneration.Vector2i _ReadVector2i_None(UnityEngine.Networking.NetworkReader reader) {
            WorldGeneration.Vector2i value = default(WorldGeneration.Vector2i);
            value.x = (int)reader.ReadPackedUInt32();
            value.y = (int)reader.ReadPackedUInt32();
            return value;
        }
        /// <summary>
        /// Writes x before y, the order _ReadVector2i_None reads them.
        /// </summary>
        public static void _WriteVector2i_None(UnityEngine.Networking.NetworkWriter writer, WorldGeneration.Vector2i value) {
            writer.WritePackedUInt32((uint)value.x);
            writer.WritePackedUInt32((uint)value.y);
        }
        public static string[] _ReadArrayString_None(UnityEngine.Networking.NetworkReader reader) {
            // The ushort count read first sets the array size. A count of 0 gives a new empty
            // array, never null.
            ushort num = reader.ReadUInt16();
            if (num == 0) {
                return new string[0];
            }
            string[] array = new string[(int)num];
            for (int i = 0; i < (int)num; i++) {
                array[i] = reader.ReadString();
            }
            return array;
        }
        public static void _WriteArrayString_None(UnityEngine.Networking.NetworkWriter writer, string[] value) {
            // Null and empty arrays both go out as a count of 0, so a null array comes back from
            // _ReadArrayString_None as an empty one.
            if (value == null) {
                writer.Write((ushort)0);
                return;
            }
            // The count field is a ushort, so it can record at most 65535 entries.
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (int i = 0; i < (int)num; i++) {
                writer.Write(value[i]);
            }
        }
        /// <summary>
        /// Emits exactly the same bytes as _WriteArrayString_None, so output from either is read by
        /// _ReadArrayString_None.
        /// </summary>
        public static void WriteStringArray(UnityEngine.Networking.NetworkWriter writer, string[] value) {
            if (value == null) {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (int i = 0; i < (int)num; i++) {
                writer.Write(value[i]);
            }
        }
        /// <summary>
        /// Reads the nine fields in the writer's order. InstanceID and ItemCount arrive packed and
        /// are cast back to int, and each vector arrives as three floats.
        /// </summary>
        public static MainLogic.DropProperties _ReadDropProperties_MainLogic(UnityEngine.Networking.NetworkReader reader) {
            MainLogic.DropProperties value = default(MainLogic.DropProperties);
            value.ItemID = reader.ReadString();
            value.InstantiatePosition = reader.ReadVector3();
            value.WithForce = reader.ReadBoolean();
            value.InstanceID = (int)reader.ReadPackedUInt32();
            value.ItemCount = (int)reader.ReadPackedUInt32();
            value.LookAtVector = reader.ReadVector3();
            value.ForceVector = reader.ReadVector3();
            value.ForceCoeff = reader.ReadSingle();
            value.AdditionalInfo = reader.ReadString();
            return value;
        }
        /// <summary>
        /// The field order here defines the wire layout. Adding or moving a field means changing
        /// _ReadDropProperties_MainLogic the same way.
        /// </summary>
        public static void _WriteDropProperties_MainLogic(UnityEngine.Networking.NetworkWriter writer, MainLogic.DropProperties value) {
            writer.Write(value.ItemID);
            writer.Write(value.InstantiatePosition);
            writer.Write(value.WithForce);
            writer.WritePackedUInt32((uint)value.InstanceID);
            writer.WritePackedUInt32((uint)value.ItemCount);
            writer.Write(value.LookAtVector);
            writer.Write(value.ForceVector);
            writer.Write(value.ForceCoeff);
            writer.Write(value.AdditionalInfo);
        }
        /// <summary>
        /// Reads tileId as a string first, then direction as a packed value cast back to int.
        /// </summary>
        public static WorldGeneration.WorldManager.TileConfig _ReadTileConfig_WorldManager(UnityEngine.Networking.NetworkReader reader) {
            WorldGeneration.WorldManager.TileConfig value = default(WorldGeneration.WorldManager.TileConfig);
            value.tileId = reader.ReadString();
            value.direction = (int)reader.ReadPackedUInt32();
            return value;
        }
        /// <summary>
        /// Builds each element with _ReadTileConfig_WorldManager. A zero count again yields a fresh
        /// empty array rather than null.
        /// </summary>
        public static WorldGeneration.WorldManager.TileConfig[] _ReadArrayTileConfig_None(UnityEngine.Networking.NetworkReader reader) {
            ushort num = reader.ReadUInt16();
            if (num == 0) {
                return new WorldGeneration.WorldManager.TileConfig[0];
            }
            WorldGeneration.WorldManager.TileConfig[] array = new WorldGeneration.WorldManager.TileConfig[(int)num];
            for (int i = 0; i < (int)num; i++) {
                array[i] = _ReadTileConfig_WorldManager(reader);
            }
            return array;
        }
        /// <summary>
        /// Mirrors _ReadTileConfig_WorldManager: the string first, then the packed direction.
        /// </summary>
        public static void _WriteTileConfig_WorldManager(UnityEngine.Networking.NetworkWriter writer, WorldGeneration.WorldManager.TileConfig value) {
            writer.Write(value.tileId);
            writer.WritePackedUInt32((uint)value.direction);
        }
        /// <summary>
        /// Works like the string array writer: null becomes a zero count, otherwise the ushort
        /// count is followed by each element through _WriteTileConfig_WorldManager.
        /// </summary>
        public static void _WriteArrayTileConfig_None(UnityEngine.Networking.NetworkWriter writer, WorldGeneration.WorldManager.TileConfig[] value) {
            if (value == null) {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (int i = 0; i < (int)num; i++) {
                _WriteTileConfig_WorldManager(writer, value[i]);
            }
        }
        /// <summary>
        /// Produces byte-for-byte the same output as _WriteArrayTileConfig_None.
        /// </summary>
        public static void WriteTileConfigArray(UnityEngine.Networking.NetworkWriter writer, WorldGeneration.WorldManager.TileConfig[] value) {
            if (value == null) {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (int i = 0; i < (int)num; i++) {
                _WriteTileConfig_WorldManager(writer, value[i]);
            }
        }
        /// <summary>
        /// slotId travels as a packed uint and is narrowed back to byte, so any value written from
        /// a byte fits. ping is cast back to int.
        /// </summary>
        public static PlayerLobby.PlayerInfo _ReadPlayerInfo_PlayerLobby(UnityEngine.Networking.NetworkReader reader) {
            PlayerLobby.PlayerInfo value = default(PlayerLobby.PlayerInfo);
            value.nickname = reader.ReadString();
            value.slotId = (byte)reader.ReadPackedUInt32();
            value.ping = (int)reader.ReadPackedUInt32();
            return value;
        }
        /// <summary>
        /// The byte slotId widens to uint without loss, so slot 3 is written as packed value 3.
        /// </summary>
        public static void _WritePlayerInfo_PlayerLobby(UnityEngine.Networking.NetworkWriter writer, PlayerLobby.PlayerInfo value) {
            writer.Write(value.nickname);
            writer.WritePackedUInt32((uint)value.slotId);
            writer.WritePackedUInt32((uint)value.ping);
        }
    }
}
