using System.IO;
using System.Collections.Generic;
using System.Xml; // XML Namespace.
using ConsLib;

namespace hGenNameSpace
{
 /// <summary>
 /// This class holds the table of contents file path and reference page (base) file
 /// names when reading the help project (hxt) file.
 /// </summary>
 public class hxtToc
 {
  /// <summary>
  /// This is the full path to the hxt file.
  /// </summary>
  public string file;
  /// <summary>
  /// This List contains the reference page base names from the hxt file.
  /// </summary>
  public List<string> refNodes;

  /// <summary>
  /// refNodes stays null until the hxt file is read, so users must check for null.
  /// </summary>
  public hxtToc()
  {
   file = null;
   refNodes = null;
  }
 }

 /// <summary>
 /// This class holds a Reference Page base name found at two locations.
 /// </summary>
 public class dupRefPg
 {
  /// <summary>
  /// The base file name of the Reference Page.
  /// </summary>
  public string fBase;
  /// <summary>
  /// The first location of the Reference Page.
  /// </summary>
  public string locA;
  /// <summary>
  /// The second location of the Reference Page.
  /// </summary>
  public string locB;

  /// <summary>
  /// All fields start as null and are filled in by the caller.
  /// </summary>
  public dupRefPg()
  {
  }
 }

 /// <summary>
 /// This class holds information that will be used, to generate
 /// prototype Reference Pages, for APIs, in an assembly, that are not found
 /// in any doc source (equivalent to ddue .aml files). It is also used to
 /// hold information about duplicate APIs and Reference Pages.
 /// </summary>
 public class refPg
 {
  /// <summary>
  /// This indicates whether the associated Reference Page is new to the source
  /// document for the Reference Page. It default to false when set to false due
  /// to a difference between differences between an API's original XML documentation
  /// comments (that were originally used to create a Reference Page in doc source)
  /// and its current documentation. Please see accompanying comments for the isChanged flag
  /// for items that affect its use.
  /// </summary>
  public bool isNew;

  /// <summary>
  /// NOTE: This is implemented to force either the formatting of an existing Reference
  /// Page in doc source (with a set of missing elements) or to generate a new Refernce
  /// Page from the API's XML documentation comments. It is more general than this, and
  /// can refer to other content changes to an API's XML documentation.
  /// However, a change in the API doc comments, vis-a-vis doc source, doesn't imply that
  /// the external API signature has changed, since this was change was implemented
  /// without converting Reference Pages to XML Documnentation Comment format and
  /// then back. WARNING: A content change in a doc source document (by a manual edit
  /// or converting a reference page to Documentation Comment Format and then back)
  /// may destroy this flag.
  /// </summary>
  public bool isChanged;

  /// <summary>
  /// This is the zero origin index to a path name to the root directory in which the
  /// associated Reference Page is to be, or is, located.
  /// </summary>
  public int iDocSrcRoot;

  /// <summary>
  /// This is the zero origin index to a path name to the ".hxt" Help Topic List file that
  /// is used to build a Web Help based on the associated Reference Page.
  /// </summary>
  public int iTocFile;

  /// <summary>
  /// This is the zero origin index to an assembly name that defines the assembly
  /// the indexed API came from.
  /// </summary>
  public int iAssembly;

  /// <summary>
  /// This is the zero origin index to the name of the namespace the associated
  /// API belongs to.
  /// </summary>
  public int iNamespace;

  /// <summary>
  /// This string is the 'item' part of the APIs unique file name, i.e. identifies the
  /// pre-"-" part of a Reference Page file name that identifies the type of API
  /// the Reference Page documents - see Reference Page standard.
  /// </summary>
  public string item;

  /// <summary>
  /// This string identifies the name of the primary, parent API, for an API.
  /// For types, this is the type name, Delegates, classes, etc.
  /// </summary>
  public string name;

  /// <summary>
  /// This string identifies the name portion '-XXX...' (back to the start of the file
  /// name) of the API. The "-" is not included.
  /// </summary>
  public string fBase;

  /// <summary>
  /// Path name to the directory specifically belonging to the API's namespace in doc source.
  /// </summary>
  public string docSrcSubPath;

  /// <summary>
  /// If there are any differences between an existing Reference Page (in doc source) that
  /// matches a current API in an Assembly - i.e. the Reference Page doesn't have to be changed,
  /// though elements in it may, then this containes the differences. However, note that there
  /// may be differences between the API documentation, and its presence in the Reference Page
  /// that aren't included in this list - e.g. team discussion, elements addition/changes that
  /// aren't accurate enough to cause either a formatting pass, or a difference - e.g. showing
  /// an overload attribute of false, instead of an overload attribute of true.
  /// </summary>
  public List<diff> diffs;

  /// <summary>
  /// Class constructor. Sets all variables to default values.
  /// </summary>
  public refPg()
  {
   // Index fields use -1 to mean unset. AddRefPg and IsRecorded replace a negative iNamespace with
   // 0 before using it.
   this.isNew = false;
   this.isChanged = false;
   this.iDocSrcRoot = -1;
   this.iTocFile = -1;
   this.iAssembly = -1;
   this.iNamespace = -1;
   this.item = null;
   this.name = null;
   this.fBase = null;
   this.docSrcSubPath = null;
   // diffs stays null until postChange records the first difference.
   this.diffs = null;
  }
 }

 /// <summary>
 /// This is the top level data structure used to hold the lists of duplicate APIs
 /// from API's in assemblies, and duplicate Reference Pages in the doc source. It is a
 /// 2 level SortedList<string, SortedList<string, List<refPg>>>. The top level key is
 /// the namespace name, the second level key is the API item name (first portion of each
 /// API's mini-TOC file name), and each List<refPg>
 /// holds all Reference Pages that match the level 2 key - i.e. namespace and item type.
 /// NOTE: The starting capacity of all of the elements in this structure is a main
 /// parameter that can significantly affect performance. An error, greater than, say, twice
 /// the actual size might significantly slow down execution on large assemblies.
 /// </summary>
 public class nmSpcItems
 {
  /// <summary>
  /// This is the main list - top level list for getting to all of the members
  /// of APIs with the same names. It is indexed by namespace name, then item type.
  /// </summary>
  public SortedList<string, SortedList<string, List<refPg>>> nsList;

  /// <summary>
  /// Constructor that builds the main list (you still have to add items to it.
  /// </summary>
  /// <param name="startCount">The starting capacity of the main list.</param>
  public nmSpcItems(int startCount)
  {
   // This is a capacity hint only. An estimate far above the real count wastes memory, and one far
   // below causes repeated growth of the sorted list.
   nsList = new SortedList<string, SortedList<string, List<refPg>>>(startCount);
  }

  /// <summary>
  /// For the method to work properly, the name of the item that the reference page came
  /// from must be in the item member. The method adds the namespace level of the list
  /// (top) object if it is not already there. It then places the refPg object in the
  /// namespace+item list - constructing one if there isn't one already.
  /// </summary>
  /// <param name="rp">This is the Reference Page object to be recorded.</param>
  public void AddRefPg(refPg rp)
  {
   // A page with no namespace is filed under namespace index 0, and the page itself is updated to
   // match.
   int iNmSpc = rp.iNamespace;
   if (iNmSpc < 0)
   {
    iNmSpc = 0;
    rp.iNamespace = 0;
   }
   // The namespace name, not the index, is the key, so pages whose indices map to the same name
   // share one entry.
   string nsName = hGen.nameSpaces[iNmSpc];
   SortedList<string, List<refPg>> itemList;
   // When the namespace is new, its item list and its page list are created together, holding just
   // this page.
   if (!nsList.TryGetValue(nsName, out itemList))
   {
    List<refPg> rpList = new List<refPg>(4);
    rpList.Add(rp);
    itemList = new SortedList<string, List<refPg>>(4);
    // rp.item is the key. A null item would make SortedList throw here.
    itemList.Add(rp.item, rpList);
    nsList.Add(nsName, itemList);
    return;
   }
   List<refPg> srcList;
   // When the namespace exists but the item is new, only the page list for that item is created.
   if (!itemList.TryGetValue(rp.item, out srcList))
   {
    srcList = new List<refPg>(4);
    srcList.Add(rp);
    itemList.Add(rp.item, srcList);
    return;
   }
   // Pages with the same namespace and item are kept in arrival order. Duplicates are allowed.
   srcList.Add(rp);
  }
 }

 /// <summary>
 /// This class comprises the major list items in the data structure for
 /// matching (possibly) duplicate API's in assemblies with each other, or doc source
 /// reference pages with each other. The lowest level list is <add, remove>, where
 /// each list member in these lists is another list of <namespace, item, name, List<refPg>>
 /// A refPg is added the appropriate list, where, if its there duplicate refPg's
 /// are considered changes (differences) instead of duplicates.
 /// </summary>
 public class matchList
 {
  /// <summary>
  /// A list of items that were added to the corresponding API in the other
  /// list.
  /// </summary>
  public List<refPg> add;

  /// <summary>
  /// A list of items that were removed from the corresponding API in the other
  /// list.
  /// </summary>
  public List<refPg> rem;

  /// <summary>
  /// Constructor that builds the lists for <add, rem>. The calling method
  /// is responsible for setting up the level <namespace, item, name>
  /// lists.
  /// </summary>
  public matchList()
  {
   // Both lists are created at once, so callers can add to either one without a null check.
   add = new List<refPg>(2);
   rem = new List<refPg>(2);
  }
 }

 /// <summary>
 /// This class acts as a container for multiple APIs with the same unique names
 /// (in doc source) and multiple corresponding APIs with the same names in an
 /// assembly. Its main use is to properly categorize duplicate Reference Pages
 /// and APIs given there are versions of API's and Reference Pages that appear
 /// in different namespaces (with different file names).
 /// </summary>
 public class rpMatch
 {
  /// <summary>
  /// This is the 1st level of a 4 level data structure that, potentially, starts
  /// with namespace information, then item information, then the API name information,
  /// then finally a <add, remove> (possible) list of duplicates of the level
  /// 4 <namespace, item, name> list.
  /// </summary>
  public SortedList<string, SortedList<string, SortedList<string, matchList>>> list;

  /// <summary>
  /// Constructor that builds the top level list.
  /// </summary>
  /// <param name="startCount">The starting capacity of the top level list.</param>
  public rpMatch(int startCount)
  {
   // This is a capacity hint for the namespace level only. The lower levels start with a capacity
   // of 2.
   list = new SortedList<string, SortedList<string, SortedList<string, matchList>>>(startCount);
  }

  /// <summary>
  /// This method tells whether the parameters might specify a duplicate API or
  /// Reference Page. Primarily, this method was designed to help detect duplicate
  /// Reference Pages in doc source. It implements this by checking if the Reference
  /// Page has already been recorded (added to the list) as being a duplicate
  /// in doc source, name space+item+APIname level. If this method finds a matching
  /// level 3 object it returns true, and false otherwise.
  /// </summary>
  /// <param name="rp">The Reference Page that supplies the namespace and item.</param>
  /// <param name="name">The API name.</param>
  /// <returns>True if a matching entry is recorded, and false otherwise.</returns>
  public bool IsRecorded(refPg rp, string name)
  {
   // This has the side effect of setting an unset namespace index to 0 on the page, the same as
   // AddRefPg does.
   if (rp.iNamespace < 0)
    rp.iNamespace = 0;
   string ns = hGen.nameSpaces[rp.iNamespace];
   matchList matches;
   SortedList<string, matchList> itemList;
   SortedList<string, SortedList<string, matchList>> nsList;
   // This is true only when all three keys exist. Whether the add and remove lists hold anything
   // is not checked.
   if (list.TryGetValue(ns, out nsList) && nsList.TryGetValue(rp.item, out itemList) &&
    itemList.TryGetValue(name, out matches))
    return true;
   return false;
  }

  /// <summary>
  /// This method builds the 4 level object list this class depends on. It
  /// places a Reference Page into the correct <add or remove> list,
  /// depending on the parameter isAddition. The <add or remove> list objects
  /// will be built, if none already exist. The <namespace, item, name> list
  /// will also be built, as necessary. The calling method is responsible for
  /// putting the correct object in the Reference Page parameter, and the
  /// correct name parameter, to get the <namespace, item, name> list right.
  /// All other items are generated from the rp and name parameters.
  /// </summary>
  /// <param name="name">The API name.</param>
  /// <param name="rp">The Reference Page to be recorded.</param>
  /// <param name="isAddition">When true rp goes into the add list, otherwise
  /// into the remove list.</param>
  public void AddRefPg(string name, refPg rp, bool isAddition)
  {
   // An unset namespace is normalized the same way as in IsRecorded, so both methods look up the
   // same key.
   if (rp.iNamespace < 0)
    rp.iNamespace = 0;
   string ns = hGen.nameSpaces[rp.iNamespace];
   matchList matches;
   SortedList<string, matchList> itemList;
   SortedList<string, SortedList<string, matchList>> nsList;
   // Each missing level is created on demand. Only the innermost existing level is added to, so an
   // existing list is never replaced.
   if(list.TryGetValue(ns, out nsList))
   {
    if (nsList.TryGetValue(rp.item, out itemList))
    {
     if(itemList.TryGetValue(name, out matches))
     {
      if (isAddition)
       matches.add.Add(rp);
      else
       matches.rem.Add(rp);
      return;
     }
     matches = new matchList();
     if (isAddition)
      matches.add.Add(rp);
     else
      matches.rem.Add(rp);
     // name becomes the key, so a null name would throw here.
     itemList.Add(name, matches);
     return;
    }
    itemList = new SortedList<string, matchList>(2);
    matches = new matchList();
    if (isAddition)
     matches.add.Add(rp);
    else
     matches.rem.Add(rp);
    itemList.Add(name, matches);
    nsList.Add(rp.item, itemList);
    return;
   }
   // The namespace is new, so all three levels are built before the top-level entry is added.
   nsList = new SortedList<string, SortedList<string, matchList>>(2);
   itemList = new SortedList<string, matchList>(2);
   matches = new matchList();
   if (isAddition)
    matches.add.Add(rp);
   else
    matches.rem.Add(rp);
   itemList.Add(name, matches);
   nsList.Add(rp.item, itemList);
   list.Add(ns, nsList);
  }
 }
}
