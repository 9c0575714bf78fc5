/*
 * Checks three database-update helpers with plain inputs and no server: splitting a SQL file into
 * batches, parsing the fixed-width fee schedule, and comparing a table read from an XML data file
 * with a database table's schema.
 */
using System;
using System.Data;
using System.IO;
using ElteBex.DbUpdater.Ohip;
using ElteBex.DbUpdater.Utils;
using Xunit;

namespace ElteBex.DbUpdater.Tests
{
    public class DbUpdaterTests
    {
        [Fact]
        public void SqlFileIsSplitIntoBatchesOnGoLines()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "-- header\nCREATE TABLE A (x int)\nGO\n\nIF 1=1\nGOTO done\ndone:\nPRINT 1\ngo\n");
                var scripts = SqlScriptHelper.GetOtherSqlScripts(file);
                // The comment line, blank lines and GO separators in either case leave no trace in
                // the batches, GOTO is not taken as a separator, and the lines of one batch are
                // joined with Environment.NewLine.
                Assert.Equal(new[] { "CREATE TABLE A (x int)", string.Join(Environment.NewLine, "IF 1=1", "GOTO done", "done:", "PRINT 1") }, scripts);
                // A missing file throws exactly System.Exception, not a subtype.
                Assert.Throws<Exception>(() => SqlScriptHelper.GetOtherSqlScripts(file + ".missing"));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void OhipPriceRowsGiveCodesDatesAndFees()
        {
            // Each record is a 4-character code, two 8-digit yyyyMMdd dates and five 11-digit fees
            // in ten-thousandths, so 00000123400 is 12.34; a day of 00 reads as the 1st and
            // 99999999 as no termination date.
            var row = "A001" + "20171000" + "99999999" + "00000123400" + "00000000000" + "00000050000" + "00000000000" + "00000007500";
            var ended = "B002" + "20160101" + "20181231" + "00000000000" + "00000020000" + "00000050000" + "00000030000" + "00000007500";
            var codes = OhipPriceParse(row + "\r\n\r\n" + ended + "\n");
            Assert.Equal(2, codes.Length);
            Assert.Equal("A001", codes[0].Code);
            Assert.Equal(new DateTime(2017, 10, 1), codes[0].EffectiveDate);
            Assert.Null(codes[0].TerminationDate);
            Assert.Equal(12.34, codes[0].FeeA, 6);
            Assert.Equal(5.0, codes[0].FeeB, 6);   // no assistant fee: the specialist fee
            Assert.Equal(0.75, codes[0].FeeC, 6);  // no anaesthetist fee: the non-anaesthetist fee
            Assert.Equal(new DateTime(2018, 12, 31), codes[1].TerminationDate);
            // The second record has an assistant fee of 2.0 and an anaesthetist fee of 3.0, so
            // these are used in place of the fallbacks.
            Assert.Equal(2.0, codes[1].FeeB, 6);
            Assert.Equal(3.0, codes[1].FeeC, 6);
        }

        private static OhipCodeModel[] OhipPriceParse(string text) => ParserOhipPrice.Parse(text).ToArray();

        [Fact]
        public void DataFileTableMatchesDatabaseTableOnlyWhenItsColumnsFit()
        {
            var db = new DataTable("Codes");
            db.Columns.Add("Id", typeof(int)).AutoIncrement = true;
            db.Columns.Add("Name", typeof(string)).MaxLength = 20;
            db.Rows.Add(1, "one");
            var sw = new StringWriter();
            db.WriteXml(sw, XmlWriteMode.WriteSchema);

            var data = XmlHelper.Xml2DataTable("Codes", sw.ToString());
            Assert.Equal("one", data.Rows[0]["Name"]);
            Assert.True(Service.DataTableEquals(data, db));

            db.Columns["Name"].MaxLength = 10;   // the file's values may not fit
            Assert.False(Service.DataTableEquals(data, db));
            db.Columns.Add("Extra", typeof(Guid));
            Assert.False(Service.DataTableEquals(data, db));
        }
    }
}
