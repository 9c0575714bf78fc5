/*
 * Exercises small helpers: rounding, compressed storage of a file's bytes, string clean-up and
 * Base64, encoding of a mail-service token, building of a server name, and the result codes of the
 * mail settings check. Each test only sets values and asserts on what comes back.
 */
using System;
using System.Text;
using Veldenia.Models;
using Xunit;

namespace Veldenia.Models.Tests
{
    public class HelperTests
    {
        [Fact]
        public void RoundToUsesBankersRounding()
        {
            // 2.125 is exact in binary, so rounding to two places goes to the even digit 2. The
            // decimal 2.135m goes up to the even 4.
            Assert.Equal(2.12, 2.125.RoundTo());
            Assert.Equal(2.14m, 2.135m.RoundTo());
            Assert.Null(((double?)null).RoundTo());
        }

        [Fact]
        public void McedtFileContentIsStoredCompressed()
        {
            // 506 bytes, mostly one repeated letter, which compress well, so the stored form must
            // come out shorter than the input.
            var text = Encoding.ASCII.GetBytes(new string('A', 500) + "HEADER");
            var file = new McedtInputFile { FileContextUncompressed = text };
            Assert.True(file.FileContent.Length < text.Length);
            Assert.Equal(text, file.FileContextUncompressed);
            // An empty input leaves nothing stored, so FileContent reads back as null.
            file.FileContextUncompressed = new byte[0];
            Assert.Null(file.FileContent);
        }

        [Fact]
        public void StringHelpers()
        {
            Assert.Equal("abc", "abcdef".SafetySubstring(3));
            Assert.Equal("", ((string)null).SafetySubstring(3));
            // Backtick, single quote and double quote each become an underscore.
            Assert.Equal("a_b_c_", "a`b'c\"".ReplaceBadSymbols());
            Assert.Equal("token", "token".Base64Encode().Base64Decode());
        }

        [Fact]
        public void PostMarkTokenIsKeptEncoded()
        {
            var settings = new EM_Settings { PostMarkServerTokenDecrypt = "secret" };
            Assert.NotEqual("secret", settings.PostMarkServerId);
            Assert.Equal("secret", settings.PostMarkServerTokenDecrypt);
        }

        [Fact]
        public void PostMarkServerNameAddsTheOrganizationAndFitsTheLimit()
        {
            var name = UniversalCPR.MakePostMarkServerName(new string('x', 100), "ORG1");
            Assert.StartsWith("uo-xxx", name);
            Assert.EndsWith(" " + Environment.MachineName, name);
            // The expected length simplifies to 64 for any machine name, so the 100-character
            // input is cut to make the prefix, body, space and machine name fit that total.
            Assert.Equal(3 + 64 - Environment.MachineName.Length - 4 + 1 + Environment.MachineName.Length, name.Length);
            Assert.Contains("[ORG1]", UniversalCPR.MakePostMarkServerName("Clinic", "ORG1"));
            Assert.DoesNotContain("[", UniversalCPR.MakePostMarkServerName("Clinic ORG1", "ORG1"));
        }

        [Fact]
        public void MailServerSettingsAreCheckedByTheStoredMethod()
        {
            // Expected codes: no method or an unknown one gives 0. SMTP with only a host, or
            // PostMark without AcceptPostMark, gives 2. The full SMTP fields, or an accepted
            // PostMark, give 1.
            Assert.Equal(0, new EM_Settings().CheckMailServerSettings());
            Assert.Equal(0, new EM_Settings { IntegrationMethod = "Unknown" }.CheckMailServerSettings());
            Assert.Equal(2, new EM_Settings { IntegrationMethod = "SMTP", HostName = "h" }.CheckMailServerSettings());
            Assert.Equal(1, new EM_Settings { IntegrationMethod = "SMTP", HostName = "h", Username = "u", Password = "p", FromName = "f" }.CheckMailServerSettings());
            Assert.Equal(2, new EM_Settings { IntegrationMethod = "PostMark", FromName = "f", ReplyTo = "r" }.CheckMailServerSettings());
            Assert.Equal(1, new EM_Settings { IntegrationMethod = "PostMark", FromName = "f", ReplyTo = "r", AcceptPostMark = true }.CheckMailServerSettings());
        }
    }
}
