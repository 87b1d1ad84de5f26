// Replacement for PlistCS (property list reader): hands on to the NuGet package plist-cil and gives back plain .NET values.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace PlistCS
{
    public static class Plist
    {
        public static object readPlist(string path)
        {
            return ToPlain(PropertyListParser.Parse(new FileInfo(path)));
        }

        public static object readPlist(byte[] data)
        {
            return ToPlain(PropertyListParser.Parse(data));
        }

        // Arrays come back as List<object>, dictionaries as Dictionary<string, object>, as PlistCS gives them.
        private static object ToPlain(NSObject o)
        {
            if (o is NSArray) return ((NSArray)o).Select(ToPlain).ToList();
            if (o is NSDictionary) return ((NSDictionary)o).ToDictionary(p => p.Key, p => ToPlain(p.Value));
            if (o is NSNumber)
            {
                NSNumber n = (NSNumber)o;
                if (n.isBoolean()) return n.ToBool();
                if (n.isInteger()) return n.ToInt();
                return n.ToDouble();
            }
            if (o is NSData) return ((NSData)o).Bytes;
            if (o is NSDate) return ((NSDate)o).Date;
            return o.ToString();
        }
    }
}
