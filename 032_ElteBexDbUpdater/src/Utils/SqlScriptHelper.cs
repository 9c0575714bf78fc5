using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

// ReSharper disable once CheckNamespace
namespace ElteBex.DbUpdater.Utils
{
    public static class SqlScriptHelper
    {
        // Подготовка SQL команд раскрытых скрипт строкой на отдельные команды
        private const string RootResourcePath = "ElteBex.DbUpdater.SQLScript";

        //-------------------------------------------------------------------------------------------
        // Загрузка списка скрипт из внутренних ресурсов 
        public static string[] GetMySqlScripts(string fileName)
        {
            // The resource name is the root namespace joined by a dot to the file name, for
            // example "ElteBex.DbUpdater.SQLScript.x.sql".
            var resName = $"{RootResourcePath}.{fileName}";

            // проверяем наличие ресурсного файла
            var text = GetTextFromResource(resName);
            if (string.IsNullOrEmpty(text))
            {
                // Null means the resource is missing and throws, while an empty string means an
                // empty file and yields no scripts.
                if (text == null) // файл-то ни есть как такового в ресурсах
                {
                    throw new Exception($"File '{resName}' not found");
                }
                return new string[0]; // пустой файл скриптов, можно не обрабатывать
            }
            // The trailing newline is appended as in GetOtherSqlScripts so that both sources end
            // the same way.
            return ParseText2Scripts(text + '\n');
        }

        //-------------------------------------------------------------------------------------------
        // Загрузка списка скрипт из файла
        public static string[] GetOtherSqlScripts(string fileName)
        {
            // проверяем наличие файла
            if (!File.Exists(fileName))
            {
                throw new Exception($"File '{fileName}' not found");
            }

            var text = File.ReadAllText(fileName);
            if (string.IsNullOrEmpty(text))
            {
                return new string[0]; // пустой файл скриптов
            }
            return ParseText2Scripts(text + '\n');
        }

        //-------------------------------------------------------------------------------------------
        // Загрузка текста файла из внутренних ресурсов 
        private static string GetTextFromResource(string resName, Assembly asm = null)
        {
            try // пробуем загрузить ресурс
            {
                var assembly = asm ?? typeof(SqlScriptHelper).Assembly;
                using (var stream = assembly.GetManifestResourceStream(resName))
                {
                    // The null stream is turned into an exception so the catch block reports it as
                    // null, meaning not found.
                    if (stream == null) throw new InvalidOperationException();
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd(); // командный файл
                    }
                }
            }
            catch
            {
                return null; // ошибка ресурса
            }
        }

        //-------------------------------------------------------------------------------------------
        // Парсинг текста в список скриптов
        private static string[] ParseText2Scripts(string textSql)
        {
            // The split is on the word GO at the start of a line in any letter case; "GOTO" does not split.
            var batches = Regex.Split(textSql, @"\nGO\b", RegexOptions.IgnoreCase);
            var result = new List<string>();
            foreach (var batch in batches)
            {
                // Blank lines and lines that begin with "--" are dropped, but comments that follow
                // code on the same line are kept.
                var lines = batch.Replace("\r\n", "\n").Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Where(l => !string.IsNullOrEmpty(l) && !l.IsBlankOrComment()).ToArray();
                if (!lines.Any()) continue;
                result.Add(string.Join(Environment.NewLine, lines));
            }
            return result.ToArray();
        }

        /// <summary>
        /// True for lines that are blank, whitespace only, or start with a "--" comment.
        /// </summary>
        private static bool IsBlankOrComment(this string s)
        {
            return string.IsNullOrEmpty(s) || s.Trim().Length == 0 || s.Trim().StartsWith("--");
        }
    }
}
