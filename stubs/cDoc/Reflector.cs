// Stand-in reflection code shared by the cDoc and MRefBuilder stand-ins: it loads an assembly and
// describes every type and member it declares as "cDoc XML", the input of the xGen transform:
//   <cDoc assembly="Name">
//     <type id="T:Ns.Type" kind="class" namespace="Ns" name="Type" public="true" ...>
//       <inherits type="..."/> <implements type="..."/>
//       <member id="M:Ns.Type.Method(System.Int32)" kind="func" name="Method" type="..." ...>
//         <m name="arg" type="System.Int32"/>
// kind names the xanx syntax element (class, structure, interface, enum, delegate, constructor,
// func, prop, field, event); the other attributes are named as the xanx attributes are.
// Members that are neither public nor protected are marked private="true".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace hGenStubs
{
    public static class Reflector
    {
        private const BindingFlags declared = BindingFlags.DeclaredOnly | BindingFlags.Public |
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static XmlDocument Describe(string assemblyPath)
        {
            Assembly asm = Assembly.LoadFrom(assemblyPath);
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("cDoc");
            root.SetAttribute("assembly", asm.GetName().Name);
            doc.AppendChild(root);
            foreach (Type t in asm.GetTypes().OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                if (t.IsDefined(typeof(CompilerGeneratedAttribute), false) || t.Name.StartsWith("<"))
                {
                    continue;
                }
                root.AppendChild(DescribeType(doc, t));
            }
            return doc;
        }

        private static XmlElement DescribeType(XmlDocument doc, Type t)
        {
            string typeName = TypeName(t).Substring(t.Namespace == null ? 0 : t.Namespace.Length + 1);
            bool isDelegate = t.BaseType == typeof(MulticastDelegate);
            XmlElement elt = doc.CreateElement("type");
            elt.SetAttribute("id", "T:" + TypeName(t));
            elt.SetAttribute("kind", t.IsEnum ? "enum" : t.IsValueType ? "structure" : t.IsInterface ? "interface" :
                isDelegate ? "delegate" : "class");
            elt.SetAttribute("namespace", t.Namespace ?? "");
            elt.SetAttribute("name", typeName);
            bool hidden = !(t.IsPublic || t.IsNestedPublic || t.IsNestedFamily || t.IsNestedFamORAssem);
            elt.SetAttribute(hidden ? "private" : t.IsPublic || t.IsNestedPublic ? "public" : "protected", "true");
            SetFlag(elt, "static", t.IsAbstract && t.IsSealed);
            SetFlag(elt, "abstract", t.IsAbstract && !t.IsSealed);
            SetFlag(elt, "sealed", t.IsSealed && !t.IsAbstract);
            if (isDelegate)
            {
                MethodInfo invoke = t.GetMethod("Invoke");
                elt.SetAttribute("type", TypeName(invoke.ReturnType));
                AddParameters(elt, invoke.GetParameters());
                return elt;
            }
            if (t.BaseType != null && !t.IsEnum)
            {
                AddTypeRef(elt, "inherits", t.BaseType);
            }
            foreach (Type i in t.GetInterfaces().OrderBy(i => i.FullName, StringComparer.Ordinal))
            {
                AddTypeRef(elt, "implements", i);
            }

            MemberInfo[] members = t.GetMembers(declared)
                .Where(m => !m.IsDefined(typeof(CompilerGeneratedAttribute), false) && !m.Name.StartsWith("<") &&
                    !(m is MethodBase && ((MethodBase)m).IsSpecialName && !(m is ConstructorInfo)) &&
                    !(m is FieldInfo && ((FieldInfo)m).IsSpecialName) && !(m is Type))
                .OrderBy(m => m.Name, StringComparer.Ordinal).ToArray();
            foreach (MemberInfo m in members)
            {
                elt.AppendChild(DescribeMember(doc, t, typeName, hidden, m, members));
            }
            return elt;
        }

        private static XmlElement DescribeMember(XmlDocument doc, Type t, string typeName, bool hidden,
            MemberInfo m, MemberInfo[] members)
        {
            XmlElement elt = doc.CreateElement("member");
            MethodBase access;
            ParameterInfo[] parms = new ParameterInfo[0];
            string prefix, name = m.Name;
            if (m is ConstructorInfo || m is MethodInfo)
            {
                MethodBase mb = (MethodBase)m;
                access = mb;
                parms = mb.GetParameters();
                prefix = "M:";
                if (m is ConstructorInfo)
                {
                    elt.SetAttribute("kind", "constructor");
                    name = "#ctor";
                }
                else
                {
                    elt.SetAttribute("kind", "func");
                    elt.SetAttribute("type", TypeName(((MethodInfo)m).ReturnType));
                }
            }
            else if (m is PropertyInfo)
            {
                PropertyInfo p = (PropertyInfo)m;
                MethodInfo get = p.GetGetMethod(true), set = p.GetSetMethod(true);
                access = get != null && (set == null || get.IsPublic || !set.IsPublic) ? get : set;
                parms = p.GetIndexParameters();
                prefix = "P:";
                elt.SetAttribute("kind", "prop");
                elt.SetAttribute("type", TypeName(p.PropertyType));
                SetFlag(elt, "get", get != null && !IsHidden(get));
                SetFlag(elt, "set", set != null && !IsHidden(set));
                if (parms.Length > 0)
                {
                    elt.SetAttribute("indexer", "true");
                }
            }
            else if (m is EventInfo)
            {
                EventInfo e = (EventInfo)m;
                access = e.GetAddMethod(true);
                prefix = "E:";
                elt.SetAttribute("kind", "event");
                elt.SetAttribute("type", TypeName(e.EventHandlerType));
            }
            else
            {
                FieldInfo f = (FieldInfo)m;
                access = null;
                prefix = "F:";
                elt.SetAttribute("kind", "field");
                elt.SetAttribute("type", TypeName(f.FieldType));
                SetAccess(elt, hidden || !(f.IsPublic || f.IsFamily || f.IsFamilyOrAssembly), f.IsPublic);
                SetFlag(elt, "static", f.IsStatic);
                SetFlag(elt, "readonly", f.IsInitOnly);
                SetFlag(elt, "const", f.IsLiteral);
            }
            string args = parms.Length == 0 ? "" : "(" + string.Join(",", parms.Select(p => TypeName(p.ParameterType) +
                (p.ParameterType.IsByRef ? "@" : ""))) + ")";
            elt.SetAttribute("id", prefix + TypeName(t) + "." + name + args);
            elt.SetAttribute("name", m is ConstructorInfo ? typeName : m.Name);
            if (access != null)
            {
                SetAccess(elt, hidden || IsHidden(access), access.IsPublic);
                SetFlag(elt, "static", access.IsStatic);
                SetFlag(elt, "abstract", access.IsAbstract);
                SetFlag(elt, "virtual", access.IsVirtual && !access.IsFinal && !access.IsAbstract);
            }
            if (m is MethodInfo)
            {
                SetFlag(elt, "overload", members.Count(o => o is MethodInfo && o.Name == m.Name) > 1);
            }
            AddParameters(elt, parms);
            return elt;
        }

        private static bool IsHidden(MethodBase mb)
        {
            return !(mb.IsPublic || mb.IsFamily || mb.IsFamilyOrAssembly);
        }

        private static void SetAccess(XmlElement elt, bool hidden, bool isPublic)
        {
            elt.SetAttribute(hidden ? "private" : isPublic ? "public" : "protected", "true");
        }

        private static void SetFlag(XmlElement elt, string name, bool value)
        {
            elt.SetAttribute(name, value ? "true" : "false");
        }

        private static void AddTypeRef(XmlElement elt, string name, Type t)
        {
            XmlElement child = elt.OwnerDocument.CreateElement(name);
            child.SetAttribute("type", TypeName(t));
            elt.AppendChild(child);
        }

        private static void AddParameters(XmlElement elt, ParameterInfo[] parms)
        {
            foreach (ParameterInfo p in parms)
            {
                XmlElement m = elt.OwnerDocument.CreateElement("m");
                m.SetAttribute("name", p.Name);
                m.SetAttribute("type", TypeName(p.ParameterType));
                if (p.IsOut)
                {
                    m.SetAttribute("out", "true");
                }
                else if (p.ParameterType.IsByRef)
                {
                    m.SetAttribute("ref", "true");
                }
                elt.AppendChild(m);
            }
        }

        private static string TypeName(Type t)
        {
            return (t.IsByRef ? t.GetElementType() : t).ToString().Replace('+', '.');
        }
    }
}
