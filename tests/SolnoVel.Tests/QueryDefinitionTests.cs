/*
 * Exercises three parts of the editor's query side file in memory. RecordSelector rewrites a
 * SELECT list into value and text columns. SqlParameter writes itself as an XML element, reads
 * itself back and builds a database parameter from its typed value. Common pulls the @-prefixed
 * names out of query text that spans several lines. Only the last test touches the disk, and only
 * to create the server list file when it is absent.
 */
using System;
using System.IO;
using System.Xml;
using TextEditorPlus;
using Xunit;

namespace SolnoVel.Tests
{
    /// <summary>Data source and parameter definitions of the editor's side file (no WPF, no database).</summary>
    public class QueryDefinitionTests
    {
        [Fact]
        public void RecordSelector_rewrites_the_select_list_to_value_and_text_columns()
        {
            var query = new CustomQuery("SELECT [resource_id], [resource_name]\nFROM [Resource]");
            var selector = new RecordSelector(query, "resource_id", "resource_name", "Pick");

            // The expected text drops the brackets from the two chosen columns and keeps the
            // newline and the FROM line exactly as written.
            Assert.Equal("SELECT resource_id as DataValue, resource_name as DataText\nFROM [Resource]", selector.Query);
            // A statement with no SELECT list, such as a procedure call, must be refused.
            // Assert.Throws matches the exact type, so a derived exception type would fail this
            // line.
            Assert.Throws<Exception>(() => new RecordSelector(new CustomQuery("EXEC sp_who"), "a", "b", "c"));
        }

        [Fact]
        public void SqlParameter_round_trips_through_the_side_file_and_parses_its_value_by_type()
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("root")) as XmlElement;
            // AddXmlElement appends the parameter under root, which is why root.FirstChild is that
            // element when it is read back below.
            new SqlParameter { Name = "visits", DbType = "Int32", Value = "7", Items = new[] { "7", "8" }, DisplayedOnToolbar = true }.AddXmlElement(doc, root);

            var loaded = new SqlParameter(root.FirstChild);

            Assert.Equal(new[] { "7", "8" }, loaded.Items);
            Assert.True(loaded.DisplayedOnToolbar);
            var dbParameter = loaded.DbSqlParameter;
            Assert.Equal("@visits", dbParameter.ParameterName);
            // Because the type is Int32, the stored string 7 comes back as the integer 7, not as
            // text, and the name gains the @ prefix.
            Assert.Equal(7, dbParameter.Value);

            // A value that does not parse as Int32 fails Validate, and asking for the database
            // parameter then throws an exception whose message names the parameter.
            loaded.Value = "seven";
            Assert.False(loaded.Validate());
            Assert.Contains("@visits", Assert.Throws<Exception>(() => loaded.DbSqlParameter).Message);
        }

        [Fact]
        public void Parameter_names_are_read_from_a_query_over_several_lines()
        {
            // Common's type initializer reads the server list; under Mono its Windows path is a file in the working folder.
            if (!File.Exists(Common.serversListFile))
                File.WriteAllText(Common.serversListFile, "True\tlocalhost\tlocalhost\t14\tUniversalCPR\tClinic");
            // The names come back in order of appearance across the CRLF breaks, each keeping its
            // @, and this includes both names inside the IN list.
            var names = Common.LoadParameterNamesFromQueryText("SELECT name FROM Staff\r\nWHERE staff_id=@staff\r\nAND status IN (@first,@second)");

            Assert.Equal(new[] { "@staff", "@first", "@second" }, names);
        }
    }
}
