using System;
using System.Collections.Generic;
using System.Xml;

namespace hGenNameSpace
{
 /// <summary>
 /// Class of static methods used to compare refPg (Prototype Reference Page)
 /// document content against corresponding entities within assemblies.
 /// </summary>
 public static class xmlCompare
 {
  /// <summary>
  /// Prefix used in XPath expressions to do a
  /// descendant search when looking for an element.
  /// </summary>
  public static string xpathDescendant = "descendant::";

  /// <summary>
  /// A string that will be compared to determine if an element is a syntax element.
  /// </summary>
  public static string syntaxStr = "syntax";

  /// <summary>
  /// A string that will be compared to determine if its an attribute used to identify an element's type.
  /// </summary>
  public static string typeAttrStr = "type";

  /// <summary>
  /// Stands in for a value in a diff when the attribute exists on the assembly node but is absent
  /// from the doc source node.
  /// </summary>
  public static string missingStr = "[missing]";

  /// <summary>
  /// Blank or whitespace-only values on either side are replaced with this, so blank and absent
  /// values compare as equal.
  /// </summary>
  public static string emptyStr = "[empty]";

  /// <summary>
  /// A string that will appear in the error message when a target node can't be found
  /// in an xml document.
  /// </summary>
  public static string errStr_NotFindStart = "Couldn't find '";

  /// <summary>
  /// A string that will appear in the error message when a target node's element name
  /// can't be found in an xml document.
  /// </summary>
  public static string errStr_NotFindElement = "' element in the ";

  /// <summary>
  /// A string that will appear in the error message when a target node's attribute name
  /// can't be found in an xml document.
  /// </summary>
  public static string errStr_NotFindAttribute = "' attribute in the ";

  /// <summary>
  /// List of all attribute names (for refPg syntax elements) that are checked
  /// for differences (differences in either value, or the absence of the attribute),
  /// in ascending sorted order.
  /// NOTE: This list does NOT include the 'file', and 'api-id' attributes,
  /// and descendants of the 'syntax element are checked.
  /// </summary>
  public static string[] attrNames = new string[] {
    "abstract",
    "array", 
    "assembly", 
    "class", 
    "const",
    "get", 
    "group", 
    "index", 
    "indexer", 
    "interfaceImpl", 
    "managed",
    "multilang", 
    "name", 
    "namespace", 
    "out", 
    "overload",
    "override", 
    "platform", 
    "private", 
    "protected", 
    "ptr",
    "public", 
    "readonly", 
    "ref", 
    "sealed", 
    "set",
    "static", 
    "type", 
    "value", 
    "virtual" };

  /// <summary>
  /// Attribute names are checked by matching an attribute's name against
  /// the name (in the same array location) in the <see cref="attrNames"/> array.
  /// </summary>
  public static attrType[] attrTypes = new attrType[]{
    attrType.isBool, attrType.isString, attrType.isString, attrType.isString, attrType.isBool,
    attrType.isBool, attrType.isString, attrType.isInt, attrType.isBool, attrType.isBool, attrType.isBool,
    attrType.isBool, attrType.isString, attrType.isString, attrType.isString, attrType.isBool,
    attrType.isBool, attrType.isString, attrType.isBool, attrType.isBool, attrType.isString,
    attrType.isBool, attrType.isBool, attrType.isString, attrType.isBool, attrType.isBool,
    attrType.isBool, attrType.isString, attrType.isString, attrType.isBool}; 

  /// <summary>
  /// This is the list of all other element names that we check for differences
  /// against in assemblies and refPg's.
  /// </summary>
  public static eltList otherElements = new eltList(null, 
   new string[]{"attr", "attr_param", "constraint", "desc", "indexer", "m", "return"});

  /// <summary>
  /// This is the list of syntax element grandchild element names that we check for differences
  /// against in assemblies and refPg's.
  /// </summary>
  public static eltList syntaxGrandchildren = new eltList(otherElements, 
   new string[]{"attrs", "generic", "implements", "inherits", "m", "return"});

  /// <summary>
  /// This is the list of syntax element names that we check for differences against
  /// in assembly and refPg document.
  /// </summary>
  public static eltList syntaxChildren = new eltList(syntaxGrandchildren,
   new string[]{"class", "constructor", "delegate", "enum", "event", "field", "func",
  "interface", "prop", "structure"});

  /// <summary>
  /// Determine if the attributes on the syntax element in doc source are different from the
  /// corresponding attributes on the node from an assembly.
  /// This method checks the <see cref="attrNames"/> attribute name list against the
  /// attributes in each node.
  /// NOTE: This method compares the following ignoring cases:
  /// For a boolean attribute, it maps '1' or any string starting with 't' or 'T' to
  /// 'true', and any other value to 'false'.
  /// For a string type attribute, it trims off any leading or tailing white space
  /// and considers blank to be equal to [empty] - otherwise the attributes are compared
  /// as is.
  /// For a 'type' attribute it adds a namespace to any ':.' attribute name, but doesn't
  /// cut off existing namespace.
  /// </summary>
  /// <param name="rp">This is the refPg being compared to an assembly. Any differences
  /// found are added to the 'rp' diffs list.</param>
  /// <param name="xPath">This is an XmlPath expression (actually partial, the attribute name is not
  /// on the end) to locate the attribute in the source document.</param>
  /// <param name="aNode">This is the node from the assembly.</param>
  /// <param name="dNode">This is the XmlNode from the source document.</param>
  /// <returns>True if there are differences and False otherwise.</returns>
  public static bool AttributesDiffer(refPg rp, string xPath, XmlNode aNode, XmlNode dNode)
  {
   // p walks the assembly attributes. iName is the attribute's index in attrNames, which is also
   // its index in attrTypes.
   int p, iName;
   bool isDiff = false;

   // Set once per attribute, so the doc-side value gets the same 'type' treatment as the
   // assembly-side value.
   bool isTypeCode = false;

   XmlAttribute attr;
   XmlAttribute assmbAttr;
   XmlAttributeCollection assmbAttrs = aNode.Attributes;
   int typeTargetLoc;
   // Only attributes present on the assembly node are visited. An attribute that exists only in
   // the doc source is never reported.
   for (p = 0; p < assmbAttrs.Count; ++p)
   {
    isTypeCode = false;
    assmbAttr = assmbAttrs[p];
    string attrName = assmbAttr.Name;
    if (attrName == null)
     continue;
    // BinarySearch needs attrNames to stay sorted in ascending order. Adding an out-of-order name
    // makes lookups fail silently, and the attribute is then skipped.
    iName = Array.BinarySearch<string>(attrNames, attrName);
    if (iName < 0) // Not one of the listed attribute names,
     continue;  //[but we aren't checking these attributes.]
    // Normalization below must stay the same for both sides, or equal values would be reported as
    // differences.
    string assmbVal = assmbAttr.Value;

    // NOTE: This sets the add value of value to 'empty' if its not there or empty.
    if (assmbVal == null)
     assmbVal = emptyStr;
    else
    {
     assmbVal = assmbVal.Trim();
     if (assmbVal.Length < 1)
      assmbVal = emptyStr;
    }
    // The 'type' check comes before the attrTypes check, so 'type' is never treated as a bool,
    // even though it is listed as isString.
    if (attrName == typeAttrStr)
    { // This forces a comparison of type.
     isTypeCode = true;
     // Only the first ":." is expanded. With namespace "Sys", "x:.Foo" becomes "x:Sys.Foo". A
     // value that already holds a namespace, such as "x:Sys.Foo", has no ":." and is left as is.
     typeTargetLoc = assmbVal.IndexOf(":.");
     if (typeTargetLoc >= 0)
      assmbVal = assmbVal.Insert(typeTargetLoc + 1, hGen.nameSpaces[rp.iNamespace]);
    }
    else if (attrTypes[iName] == attrType.isBool)
    {
     // Any value starting with "1", "t" or "T" counts as true. Everything else counts as false,
     // including "[empty]", so a blank attribute equals "false".
     if (assmbVal.StartsWith("1") || assmbVal.StartsWith("t") || assmbVal.StartsWith("T"))
      assmbVal = "true";
     else
      assmbVal = "false";
    }
    else if (attrTypes[iName] == attrType.isInt)
     assmbVal = assmbVal.Replace(",", ""); // Remove any comma(s).
    // The attribute is looked up by the assembly's name. This indexer matches the name exactly,
    // including case.
    attr = dNode.Attributes[attrName];
    if (attr == null)
    { // The attribute is in the assembly, but not in the doc source.
     // A missing attribute is posted as a diff but does not set isDiff, so the return value
     // reflects only value mismatches.
     postChange(diffType.attributeMissing, rp, xPath, attrName, assmbVal, missingStr);
     continue;
    }
    string docVal = attr.Value;  //document source
    if (docVal == null)
     docVal = emptyStr;
    else
    {
     docVal = docVal.Trim();
     if (docVal.Length < 1)
      docVal = emptyStr;
    }
    // This mirrors the assembly-side normalization above, so both values are in the same form
    // before comparing.
    if (isTypeCode)
    {
     typeTargetLoc = docVal.IndexOf(":.");
     if (typeTargetLoc >= 0)
      docVal = docVal.Insert(typeTargetLoc + 1, hGen.nameSpaces[rp.iNamespace]);
    }
    else if (attrTypes[iName] == attrType.isBool)
    {
     if (docVal.StartsWith("1") || docVal.StartsWith("t") || docVal.StartsWith("T"))
      docVal = "true";
     else
      docVal = "false";
    }
    else if (attrTypes[iName] == attrType.isInt)
     docVal = docVal.Replace(",", ""); // Remove any comma(s).
    // The comparison ignores case, so "True" against "true" and differently cased type names both
    // count as equal.
    if (string.Compare(assmbVal, docVal, true) != 0)
    {
     isDiff = true;
     postChange(diffType.attributeValueDif, rp, xPath, attrName, assmbVal, docVal);
    }
   }
   return isDiff;
  }

  /// <summary>
  /// Determine if the 'syntax' element in doc source is different than the
  /// corresponding assembly syntax element.
  /// </summary>
  /// <param name="fBase">This is the 'file' attribute of the specific
  /// document source file - i.e. it identifies the specific file. It
  /// doesn't have the ".xml" suffix.</param>
  /// <param name="rp">This is the refPg being compared to an assembly.</param>
  /// <param name="aSyntaxNode">This is the syntax element from the assembly.</param>
  /// <returns>True if there are differences and False otherwise.</returns>
  public static bool PageDiffers(string fBase, refPg rp, XmlNode aSyntaxNode)
  {
   // Only 'syntax' nodes are compared. Any other node counts as no difference.
   if (aSyntaxNode.Name != syntaxStr)
    return false;
   // The path is built from the doc source root, the page's sub-path, the base name and the
   // extension, so docSrcSubPath must supply any separator needed between the parts.
   string srcLoc = hGen.docSrcPaths.Values[rp.iDocSrcRoot].path + rp.docSrcSubPath +
    fBase + hGen.xmlExtension;
   XmlDocument doc = hGen.GetXmlDocument(srcLoc);
   if (doc == null)
    return false; // Shouldn't happen, b/c we checked this earlier.
   // This should be the equivalent of the syntax for the element being checked.
   XmlNode dSyntaxNode = doc.DocumentElement.SelectSingleNode(
    xpathDescendant + syntaxStr);
   // The missing node is reported and treated as a difference, so the page is not taken to match.
   if (dSyntaxNode == null)
   { // This shouldn't happen, b/c the xml has been verified before this function
    // is called.
    ConsLib.Cns.ReportProblem(errStr_NotFindStart + syntaxStr +
     errStr_NotFindElement + "doc source page:" + hGen.nxtLn + srcLoc);
    return true;
   }

   // Now compare all attributes, and child elements of aSyntaxNode against corresponding
   // ones in dSyntaxNode.
   return NodeDiffers(syntaxChildren, rp, ConsLib.Cns.emptyStr, aSyntaxNode, dSyntaxNode);
  }

  /// <summary>
  ///  Compare an element's attributes and its listed children elements to the doc source.
  /// </summary>
  /// <param name="children">This is the element structure that should be in
  /// the assembly node. It will be verified against the doc source.</param>
  /// <param name="rp">This is the refPg being compared to an assembly.</param>
  /// <param name="xPath">This is the full xPath for this element
  /// - i.e. not including aNode.Name, - within the assembly. This will be used
  /// to locate the corresponding element in doc source.</param>
  /// <param name="aNode">This is the element from the assembly.</param>
  /// <param name="dNode">This is the element from the doc source. (Normally its name
  /// is aNode.Name).</param>
  /// <returns>True if attribute differences are found in the node or in any of the
  /// compared children (the comparison goes as deep - into children of children, etc. -
  /// as the structures go), and false otherwise.</returns>
  public static bool NodeDiffers(eltList children, refPg rp, string xPath, XmlNode aNode,
   XmlNode dNode)
  {
   // xPath accumulates the element names from the root, each followed by '/'. For example,
   // "syntax/class/" at the first level of children.
   xPath = xPath + aNode.Name + '/';
   bool isDiff = AttributesDiffer(rp, xPath, aNode, dNode);
   // Attributes are always compared. Children are compared only while the structure still defines
   // a next level.
   if (children == null || !aNode.HasChildNodes)
    return isDiff;
   // Now compare all of the children elements of node.

int i, j, k;
XmlNode aChild, dChild;
   XmlNodeList assmbChildren = aNode.ChildNodes;
   XmlNodeList srcChildren = dNode.ChildNodes;
   // i and j step through the assembly and doc children together. Only children whose names are in
   // the current eltList are considered, and other nodes such as text or comments are skipped by
   // nextListedNode.
   for (i = 0, j = 0; i >= 0 || j >= 0; ++i, ++j)
   {
    // This moves the main loop index, and returns -1 if there are no more to check.
    if ((i = nextListedNode(i, assmbChildren, children)) < 0)
    {
     // The assembly side is exhausted, so every remaining listed child in the doc source is
     // reported as extra.
     for (; (j = nextListedNode(j, srcChildren, children)) >= 0; ++j)
      postChange(diffType.elementExtra, rp, xPath, srcChildren[j].Name, null, null);
     break;
    }

    // The doc side is exhausted, so the current assembly child and every later listed one are
    // reported as missing.
    if ((j = nextListedNode(j, srcChildren, children)) < 0)
    {
     do
     {
      postChange(diffType.elementMissing, rp, xPath, assmbChildren[i].Name, null, null);
      if ((i = nextListedNode(i + 1, assmbChildren, children)) < 0)
       break;
     }
     while (true);
     break;
    }
    // NOTE: If the element names differ, the only checking that can be done
    // is extra or missing element checks.
    // If the xml is badly malformed the checking can be confused.
    aChild = assmbChildren[i];
    dChild = srcChildren[j];
    // Children are paired by position. A same-named pair is compared recursively using the next
    // level of the structure.
    if (aChild.Name == dChild.Name)
    {
     if (NodeDiffers(children.children, rp, xPath, aChild, dChild))
      isDiff = true;
    }
    else
    {
     // This looks ahead one listed doc child. If that child matches, the current doc child is
     // taken as an inserted extra element.
     k = nextListedNode(j + 1, srcChildren, children);
     if (k >= 0 && srcChildren[k].Name == aChild.Name)
     { // Assume there's an extra element in doc source - but we should check the matching element.
      postChange(diffType.elementExtra, rp, xPath, dChild.Name, null, null);
      j = k;
      if (NodeDiffers(children.children, rp, xPath, aChild, srcChildren[j]))
       isDiff = true;
     }
     else
     {
      // Otherwise it looks ahead one listed assembly child. If that child matches, the current
      // assembly child is taken as missing from the doc source.
      k = nextListedNode(i + 1, assmbChildren, children);
      if (k >= 0 && assmbChildren[k].Name == dChild.Name)
      { // Assume there's a missing element in doc source - but we should check the matching element.
       postChange(diffType.elementMissing, rp, xPath, assmbChildren[i].Name, null, null);
       i = k;
       if (NodeDiffers(children.children, rp, xPath, assmbChildren[i], dChild))
        isDiff = true;
      }
      else
       postChange(diffType.elementMismatch, rp, xPath, null, aChild.Name, dChild.Name);
     }
    }
   }
   // The result includes differences found at every depth of the recursion.
   return isDiff;
  }

  /// <summary>
  /// This function moves an index 'i' forward (useful for indexes into an
  /// zero origin element array/list) of a node in a list of nodes that ends up
  /// pointing to the next element in the XmlNode list whose name is in the parameter
  /// nodeInfo.names List.
  /// </summary>
  /// <param name="i">This is the location in children (zero origin) search started
  /// at (inclusive). If this is not pointed to a node that is in the nodeInfo.names
  /// list, this function does NOT end here, but continues the search forward
  /// in the list.</param>
  /// <param name="children">This is the nodes list being traversed.</param>
  /// <param name="nodeInfo">This is the list of node names to search for in
  /// children.</param>
  /// <returns>The index of the next listed node, or -1 if no node in children
  /// is found.</returns>
  public static int nextListedNode(int i, XmlNodeList children, eltList nodeInfo)
  {
   // The search starts at i inclusive and returns the first index whose name is listed, or -1 when
   // none remain.
   string name;
   for (; i < children.Count; ++i)
   {
    name = children[i].Name;
    // names must be sorted consistently with hGen.cmpS, or BinarySearch can miss names that are
    // listed.
    if (name != null && Array.BinarySearch<string>(nodeInfo.names, name, hGen.cmpS) >= 0)
     return i;
   }
   return -1; // Didn't find another node in children in nodeInfo.names array.
  }

  /// <summary>
  /// This method builds a diff object with the supplied information and adds it to
  /// the list of diffs in the refPg parameter.
  /// </summary>
  private static void postChange(diffType type, refPg rp, string xPath,
   string itemName, string assmbVal, string docVal)
  {
   // Every diff is appended to the page's list in the order it is found. Nothing is deduplicated
   // here.
   diff aDiff = new diff();
   aDiff.type = type;
   aDiff.xPath = xPath;
   aDiff.itemName = itemName;
   aDiff.assmbVal = assmbVal;
   aDiff.docVal = docVal;
   // The list is created on the first diff, so a page with no differences keeps diffs as null.
   if (rp.diffs == null)
    rp.diffs = new List<diff>(2);
   rp.diffs.Add(aDiff);
  }
 }

}
