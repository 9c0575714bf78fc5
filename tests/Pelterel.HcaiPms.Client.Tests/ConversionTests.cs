/*
 * Checks the string and number conversions used for HCAI data: the date formats written out,
 * culture-independent decimals, phone cleanup, number, date, flag, enum and gender parsing, and
 * control-character stripping. Each test calls the extension or static methods directly. Only the
 * decimal test changes shared state, the thread culture, and it restores it in a finally block.
 */
using System;
using System.Globalization;
using System.Threading;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Utils;
using Xunit;

namespace Pelterel.HcaiPms.Client.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void Dates_are_written_in_the_hcai_formats()
        {
            // The DateTime here has Unspecified kind, and the formats below write its fields as
            // given.
            var d = new DateTime(2024, 3, 5, 14, 7, 9);
            Assert.Equal("20240305", d.ToHcaiDate());
            Assert.Equal("2024-03-05", d.ToHcaiDate2());
            // The time is written unchanged as 14:07:09 with ".00Z" appended, with no conversion
            // to UTC first.
            Assert.Equal("2024-03-05T14:07:09.00Z", d.ToHcaiDateTime());
        }

        [Fact]
        public void Decimal_uses_a_dot_under_a_comma_culture()
        {
            var old = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so the result must not depend on the thread
                // culture. 12.5 comes out with a dot and two decimals, as "12.50".
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("12.50", 12.5m.ToHcaiDecimal());
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void Phone_number_loses_brackets_spaces_and_hyphens()
        {
            Assert.Equal("4165551234", "(416) 555-1234".ToHcaiPhoneNumber());
            // Null input gives an empty string, not null.
            Assert.Equal("", ((string)null).ToHcaiPhoneNumber());
        }

        [Fact]
        public void Numbers_read_empty_as_zero_and_throw_on_bad_text()
        {
            // Empty or null text reads as zero, but text that is not a number throws
            // FormatException.
            Assert.Equal(0L, Conversion.ToLong(""));
            Assert.Equal(0, Conversion.ToInt32(null));
            Assert.Equal(12.5m, Conversion.ToDecimal("12.50"));
            Assert.Throws<FormatException>(() => Conversion.ToInt32("12a"));
            Assert.Throws<FormatException>(() => Conversion.ToDecimal("12,50x"));
            // A negative value for the unsigned conversion throws OverflowException, not
            // FormatException.
            Assert.Throws<OverflowException>(() => Conversion.ToUInt("-1"));
        }

        [Fact]
        public void Hcai_dates_are_read_as_local_time_and_given_in_utc()
        {
            // Both date forms are read as local midnight and returned as the matching UTC instant.
            var expected = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
            Assert.Equal(expected, Conversion.HcaiDate("20240305"));
            Assert.Equal(expected, Conversion.HcaiDate("2024-03-05"));
            Assert.Equal(DateTimeKind.Utc, Conversion.HcaiDate("20240305").Value.Kind);
            Assert.Null(Conversion.HcaiDate(""));
            Assert.Null(Conversion.HcaiDate("not a date"));
            // Empty text, text that cannot be parsed, and the minimum date "00010101" all give
            // null instead of a value.
            Assert.Null(Conversion.HcaiDate("00010101"));

            var stamp = new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Local).ToUniversalTime();
            // The trailing Z is not honoured. The stamp is read as local 14:07:09 and converted to
            // UTC, which undoes what ToHcaiDateTime wrote.
            Assert.Equal(stamp, Conversion.HcaiDateTime("2024-03-05T14:07:09.00Z"));
            Assert.Equal(expected, Conversion.HcaiDateTime("2024-03-05"));
        }

        [Fact]
        public void Mandatory_date_throws_when_missing_or_unreadable()
        {
            // The mandatory form throws a plain Exception, with one message for missing text and
            // another that quotes the unreadable text.
            Assert.Equal("No mandatory date!", Assert.Throws<Exception>(() => Conversion.HcaiDateTimeMandatory("")).Message);
            Assert.Equal("Not parsing date 'xyz'!", Assert.Throws<Exception>(() => Conversion.HcaiDateTimeMandatory("xyz")).Message);
        }

        [Fact]
        public void Flags_are_yes_only_for_true_or_one()
        {
            Assert.Equal(FlagEnum.Yes, Conversion.HcaiFlagToFlagEnum("TRUE"));
            Assert.Equal(FlagEnum.No, Conversion.HcaiFlagToFlagEnum("1"));
            Assert.Null(Conversion.HcaiFlagToFlagEnum((string)null));
            // For the numeric overload, 1 gives Yes, 2 gives No and null gives null.
            Assert.Equal(FlagEnum.Yes, Conversion.HcaiFlagToFlagEnum((short?)1));
            Assert.Equal(FlagEnum.No, Conversion.HcaiFlagToFlagEnum((short?)2));
            Assert.Null(Conversion.HcaiFlagToFlagEnum((short?)null));
        }

        [Fact]
        public void Enum_parse_gives_default_for_empty_and_names_the_bad_code()
        {
            Assert.Equal(FlagWithUnknown.Yes, "Yes".ToEnumParse<FlagWithUnknown>());
            // Empty text gives the enum's Unknown value here. Bad text throws with a message
            // naming both the text and the enum type.
            Assert.Equal(FlagWithUnknown.Unknown, "".ToEnumParse<FlagWithUnknown>());
            var e = Assert.Throws<Exception>(() => "maybe".ToEnumParse<FlagWithUnknown>());
            Assert.Equal("ToEnumParse exception on convert 'maybe' to enum 'FlagWithUnknown'", e.Message);
        }

        [Fact]
        public void Gender_is_read_from_its_first_letter()
        {
            Assert.Equal(GenderEnum.Male, "male".ToGender());
            Assert.Equal(GenderEnum.F, "Female".ToGender());
            Assert.Null("".ToGender());
            // The strong form turns empty text into F and throws on "Other", where the plain form
            // gives null for empty text.
            Assert.Equal(GenderEnum.F, "".ToGenderStrong());
            Assert.Throws<Exception>(() => "Other".ToGenderStrong());
        }

        [Fact]
        public void Prepare_drops_control_characters_and_trims()
        {
            Assert.Equal("a\tb\r\nc", ("\n a\u0001\tb\r\nc\u001f ").Prepare());
            Assert.Equal("", ((string)null).Prepare());
        }
    }
}
