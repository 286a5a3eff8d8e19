// Stand-in for the MRefBuilder reflection tool that hGen runs as:
//   MRefBuilder.exe /out:"<xml>" /internal- "<assembly>"
// It writes reflection XML of its own, flat shape, one <api> per type or member, each member
// naming its containing type:
//   <reflection assembly="Name"><apis>
//     <api group="type" id="T:Ns.Type" .../>
//     <api group="member" containingType="T:Ns.Type" id="M:Ns.Type.Method" .../>
// /internal- leaves out what is neither public nor protected. ReflectionToCDocML.xsl turns this
// into the cDoc XML that the cDoc stand-in writes.
using System;
using System.Xml;

namespace hGenStubs
{
    public static class MRefBuilder
    {
        public static int Main(string[] args)
        {
            string asmPath = null, outPath = null;
            bool withInternal = true;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/out:", StringComparison.OrdinalIgnoreCase))
                {
                    outPath = arg.Substring(5);
                }
                else if (arg.StartsWith("/internal", StringComparison.OrdinalIgnoreCase))
                {
                    withInternal = !arg.EndsWith("-");
                }
                else
                {
                    asmPath = arg;
                }
            }
            if (asmPath == null || outPath == null)
            {
                Console.Error.WriteLine("Usage: MRefBuilder.exe /out:<xml file> [/internal-] <assembly>");
                return 2;
            }
            try
            {
                XmlDocument cDocXml = Reflector.Describe(asmPath);
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("reflection");
                root.SetAttribute("assembly", cDocXml.DocumentElement.GetAttribute("assembly"));
                XmlElement apis = doc.CreateElement("apis");
                root.AppendChild(apis);
                doc.AppendChild(root);
                foreach (XmlElement type in cDocXml.DocumentElement.SelectNodes("type"))
                {
                    foreach (XmlElement item in type.SelectNodes(". | member"))
                    {
                        if (!withInternal && item.HasAttribute("private"))
                        {
                            continue;
                        }
                        XmlElement api = doc.CreateElement("api");
                        api.SetAttribute("group", item == type ? "type" : "member");
                        if (item != type)
                        {
                            api.SetAttribute("containingType", type.GetAttribute("id"));
                        }
                        foreach (XmlAttribute attr in item.Attributes)
                        {
                            api.SetAttribute(attr.Name, attr.Value);
                        }
                        foreach (XmlElement child in item.SelectNodes("*[not(self::member)]"))
                        {
                            api.AppendChild(doc.ImportNode(child, true));
                        }
                        apis.AppendChild(api);
                    }
                }
                doc.Save(outPath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("MRefBuilder: could not reflect over " + asmPath + ": " + ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
