using System.Linq;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// The help system's DocumentCompiler (BaseCompiler) on a topic's XAML, as CustomFrame compiles a
    /// topic page (DocumentCompiler.Compile) with the conditions and variable providers a host program
    /// sets through HelpLoader (SetExcludeConditions, SetVariableProviders). XamlCompiler works on WPF
    /// objects and does not load under Mono; a variable no source knows falls to
    /// BaseCompiler.LookupDefaultVariable, which reads System.Windows.Application and cannot run here.
    /// </summary>
    public class CompilerTests
    {
        /// <summary>A host program's variable provider: any object with a public LookupVariable.</summary>
        public class Provider
        {
            readonly string _mName;
            readonly object _mValue;
            public Provider(string name, object value) { _mName = name; _mValue = value; }
            public object LookupVariable(string name) { return name == _mName ? _mValue : null; }
        }

        static XamlFile Topic(string content)
        {
            return new XamlFile("Page", content);
        }

        [Fact]
        public void BlocksOfAnExcludedConditionAreRemovedWithTheirContent()
        {
            XamlFile topic = Topic(
                "<StackPanel>" +
                "<TextBlock Tag='Conditions=Print'>print only<Run Tag='Conditions=Web'>web inside print</Run></TextBlock>" +
                "<TextBlock Tag='Conditions=Web|Online'>web</TextBlock>" +
                "<TextBlock>always</TextBlock>" +
                "</StackPanel>");
            var compiler = new DocumentCompiler();
            compiler.ExcludeConditions.AddUniqueNoCase(new[] { "print" });

            int count = compiler.Compile(topic);

            Assert.Equal(1, count);
            Assert.Equal(new[] { "web", "always" }, topic.Root.Descendants(topic.Root.Name.Namespace + "TextBlock").Select(e => e.Value));
        }

        [Fact]
        public void WithIncludedConditionsABlockIsKeptOnlyWhenAllItsConditionsAreIncluded()
        {
            // as the report composer sets them (Statistics on, no split)
            var compiler = new DocumentCompiler();
            compiler.IncludeConditions.Add("Statistics");
            compiler.IncludeConditions.Add("NoSplit");

            Assert.False(compiler.Exclude(new ConditionList("Statistics")));
            Assert.False(compiler.Exclude(new ConditionList()));
            Assert.True(compiler.Exclude(new ConditionList("Split")));
            Assert.True(compiler.Exclude(new ConditionList(new[] { "Statistics", "Split" })));

            XamlFile topic = Topic("<StackPanel><TextBlock Tag='Conditions=Split'>split</TextBlock><TextBlock Tag='Conditions=Statistics'>statistics</TextBlock></StackPanel>");
            compiler.Compile(topic);
            Assert.Equal(new[] { "statistics" }, topic.Root.Descendants(topic.Root.Name.Namespace + "TextBlock").Select(e => e.Value));
        }

        [Fact]
        public void RuntimeVariablesAreFilledFromTheProvidersAndCompileTimeOnesLeft()
        {
            XamlFile topic = Topic("<TextBlock Text='{}{{Product}} V{{Version}}'>About {{Product}} [[Product]]</TextBlock>");
            var compiler = new DocumentCompiler();
            compiler.VariableSources.Add(new VariableSourceProxy(new Provider("Product", "Doc Viewer")));
            compiler.VariableSources.Add(new VariableSourceProxy(new Provider("Version", 2)));

            compiler.Compile(topic);

            XElement text = topic.Root.Element(topic.Root.Name.Namespace + "TextBlock");
            Assert.Equal("Doc Viewer V2", (string)text.Attribute("Text"));
            Assert.Equal("About Doc Viewer [[Product]]", text.Value);
        }
    }
}
