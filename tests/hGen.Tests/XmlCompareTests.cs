/*
 * Calls xmlCompare's node and attribute comparisons and hGen.GetXmlAttributeText directly, and
 * checks both the returned change flag and the differences recorded on a refPg. Each test gets a
 * page whose namespace index 1 means Widgets, through a static namespace list set in the
 * constructor. Diffs flattens the recorded differences into "type:itemName" words, so a whole
 * comparison is checked with one string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Xunit;

namespace hGenNameSpace.Tests
{
    /// <summary>
    /// The syntax comparison that the Changes report rests on, called as PageDiffers calls it.
    /// </summary>
    public class XmlCompareTests
    {
        public XmlCompareTests()
        {
            // xUnit builds a new instance for every test, so this static list is set again before
            // each one; index 1 is the one Page points at.
            hGen.nameSpaces = new List<string> { "[Namespace NOT KNOWN]", "Widgets" };
        }

        private static refPg Page()
        {
            refPg rp = new refPg();
            rp.iNamespace = 1;
            return rp;
        }

        private static XmlNode Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        private static string Diffs(refPg rp)
        {
            // Returns an empty string when nothing was recorded; for example, two differences give
            // "attributeValueDif:type elementExtra:m".
            return rp.diffs == null ? "" : string.Join(" ", rp.diffs.Select(d => d.type + ":" + d.itemName));
        }

        [Theory]
        // A trailing extra element in the page, and one behind children the lists leave out.
        [InlineData("<func name='Spin' type='System.Int32'><m name='a'/></func>",
            "<func name='Spin' type='System.Void'><m name='a'/><m name='b'/></func>", "attributeValueDif:type elementExtra:m", true)]
        [InlineData("<func name='Spin'><summary/></func>", "<func name='Spin'><m name='b'/></func>", "elementExtra:m", false)]
        // An element missing at the end is listed but does not mark the page changed.
        [InlineData("<func><m name='a'/><m name='b'/></func>", "<func><m name='a'/></func>", "elementMissing:m", false)]
        // Names differ: looking one ahead finds the match on the doc side, then on the assembly side.
        [InlineData("<func><m name='a'/></func>", "<func><return/><m name='b'/></func>", "elementExtra:return attributeValueDif:name", true)]
        [InlineData("<func><return/><m name='a'/></func>", "<func><m name='b'/></func>", "elementMissing:return attributeValueDif:name", true)]
        [InlineData("<func><return/></func>", "<func><m/></func>", "elementMismatch:", false)]
        // A difference deep down marks the page changed; children not in the lists are ignored.
        [InlineData("<func><m name='a'><attr name='X'/></m></func>", "<func><m name='a'><attr name='Y'/></m></func>", "attributeValueDif:name", true)]
        [InlineData("<func name='S'><m name='a'/></func>", "<func name='S'><summary>text</summary><m name='a'/></func>", "", false)]
        public void NodeDiffersComparesTheListedChildren(string assembly, string doc, string diffs, bool changed)
        {
            refPg rp = Page();

            // Both sides are wrapped in a syntax element and the path prefix starts empty, as for
            // a page's top-level syntax node; the assembly node is passed before the doc node.
            bool result = xmlCompare.NodeDiffers(xmlCompare.syntaxChildren, rp, "",
                Node("<syntax>" + assembly + "</syntax>"), Node("<syntax>" + doc + "</syntax>"));

            Assert.Equal(diffs, Diffs(rp));
            Assert.Equal(changed, result);
        }

        /// <summary>
        /// Each case sets one attribute on both sides. static compares as a boolean: 1, T and true
        /// are alike, and a blank matches false. index ignores the thousands comma. name ignores
        /// case and treats "[empty]" as empty. A type with no namespace before the dot takes the
        /// page's Widgets. An attribute outside the list is not compared.
        /// </summary>
        [Theory]
        [InlineData("static", "1", "true", false)]
        [InlineData("static", "T", "true", false)]
        [InlineData("static", " ", "false", false)]
        [InlineData("static", "1", "false", true)]
        [InlineData("index", "1,000", "1000", false)]
        [InlineData("name", "", "[empty]", false)]
        [InlineData("name", "Spin", "SPIN", false)]
        [InlineData("type", "x:.Gear", "x:Widgets.Gear", false)]
        [InlineData("type", "x:.Gear", "x:Other.Gear", true)]
        [InlineData("unlisted", "a", "b", false)]
        public void AttributesDifferNormalisesBothSides(string name, string assemblyValue, string docValue, bool differs)
        {
            refPg rp = Page();
            XmlNode aNode = Node("<func/>"), dNode = Node("<func/>");
            ((XmlElement)aNode).SetAttribute(name, assemblyValue);
            ((XmlElement)dNode).SetAttribute(name, docValue);

            Assert.Equal(differs, xmlCompare.AttributesDiffer(rp, "syntax/func/", aNode, dNode));
            // A difference is recorded as attributeValueDif with the attribute's name; equal
            // values record nothing.
            Assert.Equal(differs ? "attributeValueDif:" + name : "", Diffs(rp));
        }

        [Fact]
        public void AttributeMissingFromThePageIsListedWithoutAChange()
        {
            refPg rp = Page();

            // The assembly has static but the page lacks it, so it is listed as attributeMissing,
            // yet AttributesDiffer still returns false.
            Assert.False(xmlCompare.AttributesDiffer(rp, "syntax/func/", Node("<func static='yes'/>"), Node("<func/>")));
            Assert.Equal("attributeMissing:static", Diffs(rp));
            // The expected assembly value is false rather than the raw yes, and the page side is
            // given as [missing].
            Assert.Equal("false", rp.diffs[0].assmbVal);
            Assert.Equal("[missing]", rp.diffs[0].docVal);
        }

        /// <summary>
        /// The attribute is read from raw tag text, not parsed XML. Spaces around the equals sign,
        /// single quotes and padded values are accepted. A class attribute whose value is
        /// "namespace" must not count, and an absent attribute returns false with an empty string.
        /// </summary>
        [Theory]
        [InlineData("<syntax namespace=\"Widgets\" assembly=\"W\">", true, "Widgets")]
        [InlineData("<syntax namespace = ' Widgets '>", true, "Widgets")]
        [InlineData("<syntax class=\"namespace\" namespace='Widgets'>", true, "Widgets")]
        [InlineData("<syntax assembly=\"W\">", false, "")]
        public void GetXmlAttributeTextReadsTheAttribute(string text, bool found, string value)
        {
            string result;

            Assert.Equal(found, hGen.GetXmlAttributeText(text, "namespace", 0, out result));
            Assert.Equal(value, result);
        }
    }
}
