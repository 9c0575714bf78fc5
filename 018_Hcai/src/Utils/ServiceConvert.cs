/*
 * Turns raw values such as database fields or text into typed .NET values, and maps form task
 * codes to their English descriptions. FixDbNull turns DBNull into null. GetDateTime builds on it
 * to return the SQL datetime minimum for missing dates. ConvertToDouble accepts a comma or a dot
 * as the decimal separator in strings. Form1Code2Name is a stateless switch, and unknown codes
 * yield an empty string.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Hcai.Utils
{
    public static class ServiceConvert
    {
        /// <summary>
        /// The smallest value of the SQL Server datetime type, converted once to DateTime.
        /// GetDateTime returns it for null or DBNull input.
        /// </summary>
        private static readonly DateTime MinDateValue = (DateTime)SqlDateTime.MinValue;

        public static double ConvertToDouble(object data)
        {
            try
            {
                if (!(data is string val)) return Convert.ToDouble(data);

                // A leading dot gets a zero prefix, so ".75" becomes "0.75". A leading comma is
                // not prefixed but still parses after the replace below, since Float allows a
                // missing integer part.
                if (val.StartsWith(".")) val = "0" + val;

                // Every comma becomes a dot, so a comma is always read as the decimal separator
                // and never as a thousands separator. "1,5" gives 1.5, "1,234" gives 1.234, and
                // "1.234,5" becomes "1.234.5", which throws FormatException. Float also allows
                // whitespace, a sign and an exponent: "-2,5e3" gives -2500.
                return double.Parse(val.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so callers see the exact exception the
                // conversion raised.
                throw;
            }
        }

        /// <summary>
        /// Maps DBNull.Value to null and returns every other value, null included, as it is.
        /// </summary>
        public static object FixDbNull(object value)
        {
            return value is DBNull ? null : value;
        }

        public static DateTime GetDateTime(object aInput)
        {
            // Null and DBNull both count as a missing date.
            if (FixDbNull(aInput) == null)
            {
                return MinDateValue;
            }
            // Other values go to Convert.ToDateTime; strings are parsed with the current culture,
            // and non-date values throw.
            return Convert.ToDateTime(aInput);
        }

        /// <summary>
        /// The exact, case-sensitive code string selects one fixed description. Codes start with 1,
        /// 2 or 3 and have dot-separated parts. A null, differently cased or unlisted code falls to
        /// the default branch and yields an empty string, not an exception.
        /// </summary>
        public static string Form1Code2Name(string code)
        {
            // Assigned in every branch, default included, so the single return below always has a
            // value.
            string name;
            switch (code)
            {
                // 1.D.U and 1.U.U, and likewise 1.D.L and 1.U.L, return identical upper and lower
                // body texts, so the description alone cannot tell these codes apart.
                case "1.D.U":
                    name = "Upper Body (for example, underwear, shirt/blouse, sweater, tie, jacket, gloves, jewelry)";
                    break;

                case "1.D.L":
                    name =
                        "Lower Body (for example, underwear, disposable briefs, skirt/pants, socks, panty hose, slippers shoes)";
                    break;

                case "1.U.U":
                    name = "Upper Body (for example, underwear, shirt/blouse, sweater, tie, jacket, gloves, jewelry)";
                    break;

                case "1.U.L":
                    name =
                        "Lower Body (for example, underwear, disposable briefs, skirt/pants, socks, panty hose, slippers shoes)";
                    break;

                // The 1.P codes cover prosthesis tasks and 1.O.D dressing with orthotics. These
                // texts start in lowercase, unlike the body texts above.
                case "1.P.A":
                    name = "applies to upper/lower limb prosthesis and stump sock(s)";
                    break;

                case "1.P.E":
                    name = "exchanges terminal devices and adjusts prosthesis as required";
                    break;

                case "1.P.M":
                    name = "ensures prosthesis is properly maintained and in good working condition";
                    break;

                case "1.O.D":
                    name =
                        "assists dressing applicant using prescribed orthotics (for example, burn garment(s), brace(s), support(s), splints, elastic stockings)";
                    break;

                // The 1.G codes cover face, hands, shaving, cosmetics, hair and nails. Hair has
                // three codes, 1.G.HR.B, 1.G.HR.C and 1.G.HR.S, each text starting with "Hair:".
                case "1.G.F":
                    name = "Face: wash, rinse, dry, morning and evening";
                    break;

                case "1.G.HS":
                    name = "Hands: wash, rinse, dry, morning and evening, before and after meals, and after elimination";
                    break;

                case "1.G.SH":
                    name = "Shaving: shaves applicant using electric/safety razor";
                    break;

                case "1.G.C":
                    name = "Cosmetics: applies makeup as desired or required";
                    break;

                case "1.G.HR.B":
                    name = "Hair: brushes/combs as required";
                    break;

                case "1.G.HR.C":
                    name = "Hair: shampoos, blow/towel dries";
                    break;

                case "1.G.HR.S":
                    name = "Hair: performs styling, set and comb-out";
                    break;

                case "1.G.FN":
                    name = "Fingernails: cleans and manicures as required";
                    break;

                case "1.G.T":
                    name = "Toenails: cleans and trims as required";
                    break;

                // 1.F codes cover meals, 1.M sitting, walking and transfers, and 1.L laundry.
                case "1.F.P":
                    name = "prepares applicant for meals (includes transfer to appropriate location)";
                    break;

                case "1.F.A":
                    name =
                        "provides assistance, either in whole or in part, in preparing serving and feeding meals";
                    break;

                case "1.M.SI":
                    // The text is returned exactly as written, including the double space before
                    // the parenthesis.
                    name = "assists applicant from sitting position  (for example, wheelchair, chair, sofa)";
                    break;

                case "1.M.W":
                    name = "supervises/assists in walking";
                    break;

                case "1.M.T":
                    name = "performs transfer needs as required (for example, bed to wheelchair, wheelchair to bed)";
                    break;

                case "1.L.B":
                    // Like several texts here, this one contains a typographic apostrophe, not an
                    // ASCII quote, which matters when the text is compared or encoded.
                    name = "launders applicant’s bedding and clothing as a result of incontinence/spillage";
                    break;

                case "1.L.O":
                    name = "launders/cleans orthotic supplies that require special care";
                    break;

                // Codes starting with 2 cover bathroom, bedroom and clothing care (2.H),
                // supervision needs (2.SU) and scheduling (2.C).
                case "2.H.BA.C":
                    name = "Bathroom: cleans tub/shower/sink/toilet after applicant’s use";
                    break;

                case "2.H.BE.C":
                    name =
                        "Bedroom: changes applicant’s bedding, makes bed, cleans bedroom, including Hoyer lifts, overhead bars, bedside tables";
                    break;

                case "2.H.BE.S":
                    name = "Bedroom: ensures comfort, safety and security in this environment";
                    break;

                case "2.H.C.P":
                    name = "Clothing Care: assists in preparing daily wearing apparel";
                    break;

                case "2.H.C.O":
                    name = "Clothing Care: hangs clothes and sorts clothing to be laundered/cleaned";
                    break;

                case "2.SU.T":
                    name = "applicant lacks the capacity to reattach tubing if it becomes detached from trachea";
                    break;

                case "2.SU.A":
                    name =
                        "applicant requires assistance to transfer from wheelchair, periodic turning, genitourinary care";
                    break;

                case "2.SU.I":
                    name =
                        "applicant lacks the ability to independently get in and out of a wheelchair or to be self-sufficient in an emergency";
                    break;

                case "2.SU.EC":
                    name =
                        "applicant lacks the ability to respond to an emergency or needs custodial care due to changes in behaviour";
                    break;

                case "2.C.SC":
                    // The one-hour weekly maximum exists only inside this text; nothing in this
                    // method checks it.
                    name =
                        "applicant requires assistance in co-ordinating/scheduling attendant care (maximum 1 hour per week)";
                    break;

                // Codes starting with 3 begin with catheter and drainage care (3.G) and bowel care
                // (3.BC). 3.G.B and 3.BC.B return the same text.
                case "3.G.CA":
                    name = "performs catheterizations";
                    break;

                case "3.G.D":
                    name = "positions, empties and cleans drainage systems";
                    break;

                case "3.G.CL":
                    name = "cleans applicant and equipment after procedure/incontinence";
                    break;

                case "3.G.B":
                    name = "uses disposable briefs as required";
                    break;

                case "3.G.ME":
                    name = "attends to menstrual cycle needs as required";
                    break;

                case "3.G.MO":
                    name = "monitors residuals";
                    break;

                case "3.BC.V":
                    name = "administers enemas or suppositories and performs stimulation or disimpaction";
                    break;

                case "3.BC.CI":
                    name = "performs colostomy and/or ileostomy care";
                    break;

                case "3.BC.D":
                    name = "positions, empties and cleans drainage systems, including ilio-conduits";
                    break;

                case "3.BC.B":
                    name = "uses disposable briefs as required";
                    break;

                case "3.BC.CL":
                    name = "cleans applicant and equipment after procedure/evacuation";
                    break;

                // 3.T covers cannulae, tapes and suctioning; 3.V covers volume, humidification,
                // tubing and settings.
                case "3.T.C":
                    name = "changes and cleans inner and outer cannulae as needed";
                    break;

                case "3.T.T":
                    name = "changes tapes as required";
                    break;

                case "3.T.SU":
                    name = "performs suctioning as required";
                    break;

                case "3.T.M":
                    name = "cleans and maintains suction equipment";
                    break;

                case "3.V.V":
                    name = "ensures volume rate and pressure are maintained as prescribed";
                    break;

                case "3.V.M":
                    name = "maintains humidification as specified";
                    break;

                case "3.V.T":
                    name = "changes and cleans tubing and filters as required";
                    break;

                case "3.V.C":
                    name = "cleans humidification system as required";
                    break;

                case "3.V.A":
                    name = "adjusts settings according to client needs (for example, colds, congestion)";
                    break;

                case "3.V.R":
                    name = "reattaches tubing if it becomes detached";
                    break;

                case "3.E.ST":
                    name = "assists applicant with prescribed exercise/stretching program";
                    break;

                case "3.E.W":
                    name = "assists applicant with walking activities using crutches, canes, braces and/or walker";
                    break;

                // 3.SK covers skin care. The creams text of 3.SK.L also appears, after a prefix,
                // in 3.BA.SH.S and 3.BA.B.S.
                case "3.SK.C":
                    name =
                        "attends to skin care needs – wounds, sores, eruptions, (amputees, severe burns, spinal cord injuries, etc.)";
                    break;

                case "3.SK.M":
                    name = "applies medication and prescribed dressings";
                    break;

                case "3.SK.L":
                    name = "applies creams, lotions, pastes, ointments, powders as prescribed or required";
                    break;

                case "3.SK.CH":
                    name = "checks body area(s) for evidence of pressure sores, skin breakdown or eruptions";
                    break;

                case "3.SK.T":
                    name = "periodic turning to prevent or minimize pressure sores and skin breakdown/shearing";
                    break;

                case "3.ME.O.A":
                    name = "Oral: administers prescribed medications";
                    break;

                case "3.ME.O.M":
                    name = "Oral: monitors medication intake and effect";
                    break;

                case "3.ME.O.C":
                    name = "Oral: maintains and controls medication supply";
                    break;

                case "3.ME.I.A":
                    name = "Injections: administers prescribed medications";
                    break;

                case "3.ME.I.M":
                    name = "Injections: monitors medication intake and effect";
                    break;

                case "3.ME.I.C":
                    name = "Injections: maintains and controls medication supply";
                    break;

                case "3.ME.IO.A":
                    name = "Inhalation/Oxygen Therapy: administers prescribed dosage as required";
                    break;

                case "3.ME.IO.C":
                    name = "Inhalation/Oxygen Therapy: maintains and controls inhalation supplies";
                    break;

                case "3.ME.IO.M":
                    name = "Inhalation/Oxygen Therapy: cleans and maintains equipment";
                    break;

                // 3.BA covers bathing: SH tub or shower, B bed bath, O oral hygiene.
                case "3.BA.SH.T":
                    name =
                        "Bathtub or Shower: transfers applicant to and from bed, wheelchair or Hoyer lifts to bathtub or shower";
                    break;

                case "3.BA.SH.B":
                    name = "Bathtub or Shower: bathes and dries client";
                    break;

                case "3.BA.SH.S":
                    name = "Bathtub or Shower: applies creams, lotions, pastes, ointments, powders as prescribed or required";
                    break;

                case "3.BA.B.P":
                    name = "Bed Bath: prepares equipment";
                    break;

                case "3.BA.B.B":
                    name = "Bed Bath: bathes and dries applicant";
                    break;

                case "3.BA.B.S":
                    name = "Bed Bath: applies creams, lotions, pastes, ointments, powders as prescribed or required";
                    break;

                case "3.BA.B.M":
                    name = "Bed Bath: cleans and maintains bed/bath equipment";
                    break;

                case "3.BA.O.B":
                    name = "Oral Hygiene: brushes and flosses";
                    break;

                case "3.BA.O.M":
                    name = "Oral Hygiene: cleanses mouth as required";
                    break;

                case "3.BA.O.D":
                    name = "Oral Hygiene: cleans dentures as required";
                    break;

                // 3.O covers TENS and DCS equipment, and 3.MA supplies and equipment. 3.SU.V is
                // the last listed code.
                case "3.O.T.P":
                    name = "Transcutaneous Electrical Nerve Stimulation (TENS): prepares equipment";
                    break;

                case "3.O.T.A":
                    name = "Transcutaneous Electrical Nerve Stimulation (TENS): administers treatment as prescribed or required";
                    break;

                case "3.O.D.S":
                    name = "Dorsal Column Stimulation (DCS): monitors skin";
                    break;

                case "3.O.D.M":
                    name = "Dorsal Column Stimulation (DCS): maintains equipment";
                    break;

                case "3.MA.E":
                    name = "monitors, orders and maintains required supplies/equipment";
                    break;

                case "3.MA.SA":
                    name =
                        "ensures wheelchairs, prosthetic devices, Hoyer lifts, shower commodes and other specialized medical equipment and assistive devices are safe and secure";
                    break;

                case "3.SU.V":
                    name = "applicant requires skilled supervisory care for violent behaviour that may result in physical harm to themselves or others";
                    break;

                // Any code not listed above, including null or a code with stray spaces, returns
                // an empty string. Callers can test string.IsNullOrEmpty to detect an unknown
                // code.
                default:
                    name = "";
                    break;
            }

            return name;
        }
    }
}
