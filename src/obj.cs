using System;
using ConsLib;

namespace hGenNameSpace
{
 // --------------------------- Specialized Types ------------------------

 /// <summary>
 /// Class that defines an assembly that may be added to prototype
 /// ECMA XML Doc Assemblies, from Documentation Database.
 /// </summary>
 public class assembly
 {
  /// <summary>
  /// This is the full path to a file that may be an Assembly.
  /// </summary>
  public string path;

  /// <summary>
  /// When true the .Net MRefBuilder command was used to create
  /// this ECMA XML Doc Assembly, otherwise the archaic ECMA XMLDocInt.exe
  /// Tool was used.
  /// </summary>
  public bool useMRef;

  /// <summary>
  /// Constructor class that defines an assembly that may be added to prototyped
  /// ECMA XML Doc Assemblies.
  /// </summary>
  /// <param name="Path">This is the full path to a file that may be
  /// an Assemble (among other choices), to be added to the assemblies list
  /// when reading a switch file.</param>
  /// <param name="useMRefBuilder">When true the .Net MRefBuilder command was used to create
  /// this ECMA XML Doc Assembly, otherwise the archaic ECMA XMLDocInt.exe PRototyping
  /// Tool was used.</param>
  public assembly(string Path, bool useMRefBuilder)
  {
   // The path is stored as given and is not checked here.
   path = Path;
   useMRef = useMRefBuilder;
  }
 }

 /// <summary>
 /// Class that holds information related to a directory, or directories,
 /// that contain a type of document file (can be a family, or sub-family, of same
 /// type document file).
 /// </summary>
 public class docPath
 {
  /// <summary>
  /// Full path, without a trailing slash, to a directory that contains
  /// a type of document file (can be a family, or sub-family, of same
  /// type document file).
  /// </summary>
  public string path;

  /// <summary>
  /// When true missing assemblies are ignored in refPg's.
  /// </summary>
  public bool ignoreNotFound;

  /// <summary>
  /// Class that holds information related to a directory, or directories,
  /// that contain a type of document file (can be a family, or sub-family, of same
  /// type document file).
  /// </summary>
  /// <param name="Path">Full path, without a trailing slash, to a
  /// directory that contains a type of document file (can be a family, or sub-family,
  /// of same type document file).</param>
  /// <param name="ignoreNotFoundInAssemblies">When true missing assemblies are ignored
  /// in refPg's.</param>
  public docPath (string Path, bool ignoreNotFoundInAssemblies)
  {
   // The path is expected to have no trailing slash, so callers append a separator when they build
   // file paths.
   path = Path;
   ignoreNotFound = ignoreNotFoundInAssemblies;
  }
 }

 /// <summary>
 /// Describes the differences between a Prototype Reference Page (Reference Page)
 /// in doc source, to the corresponding Assembly documentation.
 /// </summary>
 public class diff
 {
  /// <summary>
  /// This type defines the difference between the doc source and Assembly
  /// for this item.
  /// </summary>
  public diffType type;

  /// <summary>
  /// This is an Xml Path expression that identifies the specific location of the
  /// different element or attribute:value.
  /// </summary>
  public string xPath;

  /// <summary>
  /// This is the name of the element or attribute that is different : value
  /// </summary>
  public string itemName;

  /// <summary>
  /// When we are comparing an attribute:value (from an Assembly), this is what the
  /// Assembly attribute:value, are.
  /// </summary>
  public string assmbVal;

  /// <summary>
  /// When an Assembly attribute:value is different from a doc source attribute:value,
  /// or missing, in doc source or Assembly, these are the attribute:value from doc
  /// source. However, if there is no corresponding attribute in in doc source, the
  /// value is [missing].
  /// </summary>
  public string docVal;

  /// <summary>
  /// Constructor
  /// </summary>
  public diff()
  {
   // diffType.none marks a diff whose kind has not been set yet.
   this.type = diffType.none;
   this.xPath = null;
   this.itemName = null;
   this.assmbVal = null;
   this.docVal = null;
  }
 }

 /// <summary>
 /// This structure assigns a specific compilation/Assembly attribute
 /// a type code.
 /// </summary>
 public struct attrInfo
 {
  /// <summary>
  /// Full compilation/Assembly attribute name.
  /// </summary>
  public string name;
  /// <summary>
  /// The type code assigned to this attribute.
  /// </summary>
  public attrType typeCode;

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="Name">Full compilation/Assembly attribute name.</param>
  /// <param name="TypeCode">The type code assigned to this attribute.</param>
  public attrInfo(string Name, attrType TypeCode)
  {
   // The name and type code are stored as given, with no lookup in attrNames.
   name = Name;
   typeCode = TypeCode;
  }
 }
 /// <summary>
 /// This is the type used to specify a list of nodes, or the element (tag) names,
 /// or children nodes (element tags) of a list of element nodes,
 /// etc. Same as node.Name, where node is of XmlElement type.
 /// This information defines element node structures in an assembly (XML) document..
 /// </summary>
 public class eltList
 {
  /// <summary>
  /// The element list for the children of the elements named in this list.
  /// </summary>
  public eltList children;

  /// <summary>
  /// A sorted ascending list of XML element names that can make up
  /// a set of XML nodes, and for which structures are defined.
  /// </summary>
  public string[] names;

  /// <summary>
  /// Class constructor
  /// </summary>
  /// <param name="Children">The element list for the children elements.</param>
  /// <param name="Names">The sorted element names.</param>
  public eltList(eltList Children, string[] Names)
  {
   // children is null at the deepest level, and NodeDiffers stops recursing there.
   children = Children;
   // names must be sorted ascending, because nextListedNode searches it by binary search.
   names = Names;
  }
 }
}
