/*
 * Unit tests for the PELVETRO.Common helpers, calling each static method directly. They cover
 * salted password storage and checking, JavaScript snippet builders, string conversion and
 * trimming, DataTable filtering and sorting, and reading application settings. The DataUtil tests
 * build a small in-memory table, so no site or database is needed.
 */
using System;
using System.Data;
using PELVETRO.Common;
using Xunit;

namespace PELVETRO.Common.Tests
{
    public class UtilTests
    {
        #region SecureUtil 密码
        [Fact]
        public void StoredPasswordMatchesOnlyItsOwnPassword()
        {
            // Each call to CreateDbPassword gives a different stored value for the same password,
            // yet each value still matches that password. The comparison is case-sensitive.
            string stored = SecureUtil.CreateDbPassword("secret");
            Assert.True(SecureUtil.ComparePasswords(stored, "secret"));
            Assert.False(SecureUtil.ComparePasswords(stored, "Secret"));
            Assert.NotEqual(stored, SecureUtil.CreateDbPassword("secret"));
        }

        [Fact]
        public void StoredValueOfWrongLengthIsRefused()
        {
            // A plain SHA-1 hash in Base64, without the salt that CreateDbPassword adds, must be
            // refused even though it hashes the right password.
            string unsalted = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("secret")));
            Assert.False(SecureUtil.ComparePasswords(unsalted, "secret"));
        }
        #endregion

        #region ScriptUtil
        [Fact]
        public void ScriptsCarryMessageAndTarget()
        {
            // CR LF pairs are removed from alert text, so a\r\nb becomes ab, and a trailing CR LF
            // is dropped from confirm text. The target URL is placed inside single quotes.
            Assert.Equal("<script>window.alert(\"ab\");location.href = 'list.aspx';</script>", ScriptUtil.GetAlertRedirectScript("a\r\nb", "list.aspx"));
            Assert.Equal("<script>window.alert(\"ok\");parent.location.href = 'a.aspx';</script>", ScriptUtil.GetAlertRedirectParentScript("ok", "a.aspx"));
            Assert.Equal("<script>main.location.href = 'a.aspx'</script>", ScriptUtil.GetRedirectScriptInFrame("a.aspx", "main"));
            Assert.Equal("return confirm('sure?');", ScriptUtil.GetConfirmAttribute("sure?\r\n"));
            // 引号和单独的换行要转义, 否则脚本无法解析
            Assert.Equal("<script>window.alert(\"say \\\"hi\\\"\\nnow\");</script>", ScriptUtil.GetAlertScript("say \"hi\"\nnow"));
            Assert.Equal("return confirm('Tom\\u0027s row?');", ScriptUtil.GetConfirmAttribute("Tom's row?"));
            Assert.Equal("<script>confirm('it\\u0027s\\nok');</script>", ScriptUtil.GetConfirmScript("it's\nok"));
            Assert.Contains("showModalDialog('w.aspx'", ScriptUtil.GetModalWindowScript("w.aspx"));
            // With only a URL given, the modal dialog defaults to 700 by 600 pixels.
            Assert.Contains("dialogWidth:700px; dialogHeight:600px", ScriptUtil.GetModalWindowScript("w.aspx"));
            Assert.Contains("newwindow.location='home.aspx';", ScriptUtil.GetFullWindowScript("home.aspx"));
        }

        [Fact]
        public void LogonWindowAlertsOnlyWithMessage()
        {
            // An empty message produces no alert at all; any other message is escaped the same way
            // GetAlertScript escapes it.
            Assert.DoesNotContain("alert", ScriptUtil.GetLogonWindowScript("", "index.aspx"));
            string script = ScriptUtil.GetLogonWindowScript("bye", "index.aspx");
            Assert.Contains("window.alert(\"bye\");", script);
            Assert.Contains("newwindow.location='index.aspx';", script);
            Assert.Contains("window.alert(\"say \\\"bye\\\"\");", ScriptUtil.GetLogonWindowScript("say \"bye\"", "index.aspx"));
        }
        #endregion

        #region StringUtil
        [Fact]
        public void IsNumericRefusesEmptyAndText()
        {
            // Decimal text counts as numeric, while empty text and mixed text do not.
            Assert.True(StringUtil.IsNumeric("12.5"));
            Assert.False(StringUtil.IsNumeric(""));
            Assert.False(StringUtil.IsNumeric("12a"));
        }

        [Fact]
        public void ConvertersFallBackOnBadInput()
        {
            Assert.Equal(3.5m, StringUtil.Convert2Decimal("3.5"));
            // Both null and unparsable input fall back to 0.
            Assert.Equal(0m, StringUtil.Convert2Decimal(null));
            Assert.Equal(0m, StringUtil.Convert2Decimal("abc"));
            Assert.Equal(new DateTime(2005, 1, 13), StringUtil.Convert2DateTime("2005-01-13"));
            // An unparsable date falls back to the current time, which is checked here to within
            // one minute.
            Assert.True((DateTime.Now - StringUtil.Convert2DateTime("not a date")).TotalMinutes < 1);
        }

        [Fact]
        public void CutAndLimitShortenStrings()
        {
            // CutString keeps the first n characters and appends an ellipsis only when it removed
            // something. Limit cuts without a marker and turns null into an empty string.
            Assert.Equal("abc…", StringUtil.CutString("abcdef", 3));
            Assert.Equal("ab", StringUtil.CutString("ab", 5));
            Assert.Equal("abc", StringUtil.Limit("abcdef", 3));
            Assert.Equal("ab", StringUtil.Limit("ab", 5));
            Assert.Equal("", StringUtil.Limit(null, 5));
        }

        [Fact]
        public void FilterAndReplaceRemoveText()
        {
            // FilterWord removes single quotes, double quotes, percent signs, CR and LF, and
            // returns an empty string for null.
            Assert.Equal("abc", StringUtil.FilterWord("a'b\"c%\r\n"));
            Assert.Equal("", StringUtil.FilterWord(null));
            // Every match of the pattern is removed, so both tags go and only x remains.
            Assert.Equal("x", StringUtil.ReplaceRegex("<B>x</b>", "<[^>]+>"));
            Assert.Equal("a-b", StringUtil.Replace("a b", " ", "-"));
            // Replace returns null for null input, unlike FilterWord and Limit.
            Assert.Null(StringUtil.Replace(null, " ", "-"));
        }
        #endregion

        #region DataUtil
        private static DataTable CreateTable()
        {
            // Rows go in as 2, 1, 3, out of order, so any sorting shows in the results.
            DataTable table = new DataTable("Source");
            table.Columns.Add("N", typeof(int));
            foreach (int n in new int[] { 2, 1, 3 })
            {
                table.Rows.Add(n);
            }
            return table;
        }

        [Fact]
        public void FilterTableFiltersSortsAndNames()
        {
            // The filter N > 1 keeps 2 and 3, the sort N DESC orders them 3, 2, and the result is
            // renamed Target.
            DataTable result = DataUtil.GetFilterTable(CreateTable(), "N > 1", "N DESC", "Target");
            Assert.Equal("Target", result.TableName);
            Assert.Equal(new object[] { 3, 2 }, new object[] { result.Rows[0]["N"], result.Rows[1]["N"] });
            // With an empty filter and no name given, the table keeps its name Source and all
            // three rows.
            Assert.Equal("Source", DataUtil.GetFilterTable(CreateTable(), "").TableName);
            Assert.Equal(3, DataUtil.GetFilterTable(CreateTable(), "").Rows.Count);
        }

        [Fact]
        public void DataViewFiltersAndSorts()
        {
            // The filter N < 3 keeps 2 and 1, and sorting by N ascending puts 1 first.
            DataView view = DataUtil.GetDataView(CreateTable(), "N < 3", "N");
            Assert.Equal(2, view.Count);
            Assert.Equal(1, view[0]["N"]);
        }
        #endregion

        [Fact]
        public void ConfigurationReadsAppSettings()
        {
            // These values come from the test assembly's app settings, so the assertions must
            // change whenever that configuration changes.
            Assert.Equal("http://127.0.0.1:8080/", Configuration.BaseURL);
            Assert.Equal(15, Configuration.PageStateCount);
        }
    }
}
