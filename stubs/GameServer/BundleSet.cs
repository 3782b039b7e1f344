// Stand-in for the game's server: the asset-bundle download set built from one folder.
//
// The list / MD5 rule (the shipped Resources/Bundles/Android.xml index is written by the same rule):
//  * one <f p="..." m="..." s="..."/> per file under the folder, in ordinal order of p, inside <assetbundle>;
//  * p = path relative to the folder with '/' separators and WITHOUT the file extension (Unity's Resources drop
//    extensions): file xml/config/ability_config.xml -> p "xml/config/ability_config";
//  * m = lowercase 32-char hex MD5 of the file's bytes (zero-padded, "x2" per byte); s = file size in bytes;
//  * the text is what XmlDocument.Save writes for that document (no declaration, no BOM, two-space indent,
//    "\n" line ends on Linux), so the client's re-saved copy (Remote.xml) hashes the same as the served text;
//  * Android.txt = the MD5 of that xml text the way MD5Util.GetFileHash writes it: lowercase hex, "x2" per
//    byte (zero-padded).
// Android/<p> is the file LZMA-compressed in the LZMA SDK stream format: 5 property bytes, the uncompressed size as
// an 8-byte little-endian integer, then the compressed data.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using SharpCompress.Compressors.LZMA;

namespace GameServer
{
    public class BundleSet
    {
        readonly SortedDictionary<string, string> files = new SortedDictionary<string, string>(StringComparer.Ordinal);
        readonly ConcurrentDictionary<string, byte[]> packed = new ConcurrentDictionary<string, byte[]>();

        public byte[] ListXml { get; private set; }
        public string ListHash { get; private set; }
        public int Count { get { return files.Count; } }

        public BundleSet(string dir)
        {
            if (dir != null && Directory.Exists(dir))
            {
                foreach (var path in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(dir, path).Replace('\\', '/');
                    string ext = Path.GetExtension(rel);
                    string p = ext.Length > 0 ? rel.Substring(0, rel.Length - ext.Length) : rel;
                    files.TryAdd(p, path); // two files differing only by extension: the first one wins
                }
            }
            var doc = new XmlDocument();
            var root = doc.CreateElement("assetbundle");
            doc.AppendChild(root);
            foreach (var kv in files)
            {
                byte[] data = File.ReadAllBytes(kv.Value);
                var f = doc.CreateElement("f");
                f.SetAttribute("p", kv.Key);
                f.SetAttribute("m", Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant());
                f.SetAttribute("s", data.Length.ToString());
                root.AppendChild(f);
            }
            ListXml = ListText(doc);
            ListHash = ClientHash(ListXml);
        }

        /// <summary>The bytes XmlDocument.Save writes for the document (the client re-saves the list the same way).</summary>
        public static byte[] ListText(XmlDocument doc)
        {
            using var ms = new MemoryStream();
            doc.Save(ms);
            return ms.ToArray();
        }

        /// <summary>MD5 as MD5Util.GetFileHash writes it: lowercase hex, zero-padded per byte.</summary>
        public static string ClientHash(byte[] data)
        {
            var sb = new StringBuilder();
            foreach (byte b in MD5.HashData(data)) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>The LZMA-packed file for list entry p, or null if there is none.</summary>
        public byte[] Packed(string p)
        {
            if (!files.TryGetValue(p, out var path)) return null;
            return packed.GetOrAdd(p, _ => Compress(File.ReadAllBytes(path)));
        }

        public static byte[] Compress(byte[] data)
        {
            var body = new MemoryStream();
            byte[] props;
            using (var lz = new LzmaStream(new LzmaEncoderProperties(), false, body))
            {
                lz.Write(data, 0, data.Length);
                props = lz.Properties;
            }
            var ms = new MemoryStream();
            ms.Write(props, 0, props.Length);
            ms.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
            byte[] b = body.ToArray();
            ms.Write(b, 0, b.Length);
            return ms.ToArray();
        }
    }
}
