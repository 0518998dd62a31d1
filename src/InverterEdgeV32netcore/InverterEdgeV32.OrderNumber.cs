/*
 * Turns two numeric code strings into display text by looking each one up in a fixed table held
 * inside a single static method. The first input element selects a family label from a table of
 * fourteen keys. The second selects an order-number string from a much larger table. The two
 * lookups run one after the other and never affect each other. Both results go into a new
 * two-element array that is handed back to the caller, and any key missing from its table comes
 * back as "-". No field or other shared state is read or written, so calls can happen in any order
 * and repeated calls with the same input give equal results.
 */
using System.Net.Sockets;
using System.Web;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.HPSF;
using NPOI.Util;
using NPOI.XWPF.UserModel;
using NPOI.SS.UserModel;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Callers must pass a non-null array with at least two elements. A null array throws
            /// NullReferenceException at the first index, and an array of length 0 or 1 throws
            /// IndexOutOfRangeException before anything is returned. Elements after index 1 are
            /// never read. A null element does not throw: a C# switch on a null string matches no
            /// case label and falls to default, so it yields "-". For example, new[] { null, "5404"
            /// } returns "-" and "6SL3210-1PB13-0ALX".
            /// </summary>
            public static string[] OrderNumber(string[] ordernumbervalue)
            {
                // Both "" placeholders are overwritten on every path, because each of the two
                // switches assigns its slot in every case and in its default. The returned array
                // therefore never contains "" and always has exactly two elements. A new array is
                // built per call, so the caller owns it and may change it without affecting later
                // calls.
                string[] odernumber = { "", "" };
                //序号1
                switch (ordernumbervalue[0])
                {
                    // Matching is an exact, case-sensitive, ordinal comparison of the whole
                    // string. "0100", " 100" and "100 " all miss this label and land in default.
                    // Any trimming or number formatting has to happen before the call, since
                    // nothing here normalises the input.
                    case "100":
                        odernumber[0] = "SINAMICS S";
                        break;
                    case "112":
                        odernumber[0] = "PM220 (SINAMICS G120)";
                        break;
                    case "113":
                        odernumber[0] = "PM230 (SINAMICS G120)";
                        break;
                    case "114":
                        odernumber[0] = "PM240 (SINAMICS G120/S120)";
                        break;
                    case "115":
                        odernumber[0] = "PM250 (SINAMICS G120/S120)";
                        break;
                    case "116":
                        odernumber[0] = "PM260 (SINAMICS G120)";
                        break;
                    case "118":
                        odernumber[0] = "SINAMICS G120 Px";
                        break;
                    case "120":
                        odernumber[0] = "PM340 (SINAMICS G120/S120)";
                        break;
                    case "130":
                        odernumber[0] = "PM250D (SINAMICS G120D)";
                        break;
                    case "133":
                        odernumber[0] = "SINAMICS G120C";
                        break;
                    case "140":
                        odernumber[0] = "SINAMICS G120X/G120XA";
                        break;
                    case "142":
                        odernumber[0] = "SINAMICS G115D";
                        break;
                    // "150" and "151" sit side by side as keys but map to strings of quite
                    // different shape. Nothing here groups keys by numeric closeness, so a
                    // neighbouring key is no guide to the text that a new key should return.
                    case "150":
                        odernumber[0] = "SINAMICS G";
                        break;
                    case "151":
                        odernumber[0] = "PM330 (SINAMICS G120)";
                        break;
                    // This covers any first-element value not listed above, including the empty
                    // string and null. Since no listed case returns "-", a caller can test
                    // result[0] == "-" to detect a miss. It cannot tell an unknown code apart from
                    // a null or empty one.
                    default:
                        odernumber[0] = "-";
                        break;
                }
                //序号2
                switch (ordernumbervalue[1])
                {
                    // This lookup depends only on the second element, whatever the first one
                    // matched. For example, { "999", "10015" } returns "-" and
                    // "6SL3130-7TE21-6AXX". C# rejects duplicate case labels at compile time, so
                    // each key here maps to exactly one string. A new entry must use a key not
                    // already listed anywhere in this switch.
                    case "10015":
                        odernumber[1] = "6SL3130-7TE21-6AXX";
                        break;
                    case "10016":
                        odernumber[1] = "6SL3130-7TE23-6AXX";
                        break;
                    case "10017":
                        odernumber[1] = "6SL3130-7TE25-5AXX";
                        break;
                    case "10018":
                        odernumber[1] = "6SL3130-7TE28-0AXX";
                        break;
                    case "10019":
                        odernumber[1] = "6SL3130-7TE31-2AXX";
                        break;
                    // Keys 16001 to 16011 form an unbroken run of eleven entries. Each key maps to
                    // a 6SL3330-7TE string whose middle digits increase with the key. A key just
                    // past the run, such as "16012", has no label and returns "-".
                    case "16001":
                        odernumber[1] = "6SL3330-7TE32-1AAX";
                        break;
                    case "16002":
                        odernumber[1] = "6SL3330-7TE32-6AAX";
                        break;
                    case "16003":
                        odernumber[1] = "6SL3330-7TE33-1AAX";
                        break;
                    case "16004":
                        odernumber[1] = "6SL3330-7TE33-8AAX";
                        break;
                    case "16005":
                        odernumber[1] = "6SL3330-7TE35-0AAX";
                        break;
                    case "16006":
                        odernumber[1] = "6SL3330-7TE36-1AAX";
                        break;
                    case "16007":
                        odernumber[1] = "6SL3330-7TE37-5AAX";
                        break;
                    case "16008":
                        odernumber[1] = "6SL3330-7TE38-4AAX";
                        break;
                    case "16009":
                        odernumber[1] = "6SL3330-7TE41-0AAX";
                        break;
                    case "16010":
                        odernumber[1] = "6SL3330-7TE41-2AAX";
                        break;
                    case "16011":
                        odernumber[1] = "6SL3330-7TE41-4AAX";
                        break;
                    // These six TG keys pair with the TH keys listed just below. "16220", "16221",
                    // "16224" and "16225" are each 200 above "16020", "16021", "16024" and
                    // "16025", and each pair's strings differ only in the G/H letter. "16213" and
                    // "16217" have no TH partner, so "16013" and "16017" return "-".
                    case "16213":
                        odernumber[1] = "6SL3330-7TG31-4AAX";
                        break;
                    case "16217":
                        odernumber[1] = "6SL3330-7TG33-1AAX";
                        break;
                    case "16220":
                        odernumber[1] = "6SL3330-7TG35-8AAX";
                        break;
                    case "16221":
                        odernumber[1] = "6SL3330-7TG37-4AAX";
                        break;
                    case "16224":
                        odernumber[1] = "6SL3330-7TG41-0AAX";
                        break;
                    case "16225":
                        odernumber[1] = "6SL3330-7TG41-3AAX";
                        break;
                    // This is the TH side of the 200-offset pairing above. Only four TH keys exist
                    // here, so the pairing cannot be used to derive keys for the unpaired TG
                    // entries.
                    case "16020":
                        odernumber[1] = "6SL3330-7TH35-8AAX";
                        break;
                    case "16021":
                        odernumber[1] = "6SL3330-7TH37-4AAX";
                        break;
                    case "16024":
                        odernumber[1] = "6SL3330-7TH41-0AAX";
                        break;
                    case "16025":
                        odernumber[1] = "6SL3330-7TH41-3AAX";
                        break;
                    // Keys 17301 to 17309 are a contiguous run of nine, all yielding 6SL3331-7TE
                    // strings. This prefix appears only in this run.
                    case "17301":
                        odernumber[1] = "6SL3331-7TE35-6AAX";
                        break;
                    case "17302":
                        odernumber[1] = "6SL3331-7TE36-4AAX";
                        break;
                    case "17303":
                        odernumber[1] = "6SL3331-7TE37-5AAX";
                        break;
                    case "17304":
                        odernumber[1] = "6SL3331-7TE38-4AAX";
                        break;
                    case "17305":
                        odernumber[1] = "6SL3331-7TE38-8AAX";
                        break;
                    case "17306":
                        odernumber[1] = "6SL3331-7TE41-0AAX";
                        break;
                    case "17307":
                        odernumber[1] = "6SL3331-7TE41-2AAX";
                        break;
                    case "17308":
                        odernumber[1] = "6SL3331-7TE41-3AAX";
                        break;
                    case "17309":
                        odernumber[1] = "6SL3331-7TE41-4AAX";
                        break;
                    // Keys 10001 to 10014 are interleaved with 10041 to 10045 and listed in the
                    // order of their result strings, not their keys. The position of a case has no
                    // effect on which entry matches, since string labels are distinct and matched
                    // exactly. New entries can therefore be placed wherever reads best.
                    case "10001":
                        odernumber[1] = "6SL3120-1TE13-0AXX";
                        break;
                    case "10002":
                        odernumber[1] = "6SL3120-1TE15-0AXX";
                        break;
                    case "10003":
                        odernumber[1] = "6SL3120-1TE21-0AXX";
                        break;
                    case "10004":
                        odernumber[1] = "6SL3120-1TE21-8AXX";
                        break;
                    // "10041" sits between "10004" and "10005" only for string order. Its result
                    // differs from "10004" in the letters after the last hyphen: ACX instead of
                    // AXX.
                    case "10041":
                        odernumber[1] = "6SL3120-1TE21-8ACX";
                        break;
                    case "10044":
                        odernumber[1] = "6SL3120-1TE22-4ACX";
                        break;
                    case "10045":
                        odernumber[1] = "6SL3120-1TE22-4ADX";
                        break;
                    case "10005":
                        odernumber[1] = "6SL3120-1TE23-0AXX";
                        break;
                    case "10042":
                        odernumber[1] = "6SL3120-1TE23-0ADX";
                        break;
                    case "10006":
                        odernumber[1] = "6SL3120-1TE24-5AXX";
                        break;
                    case "10007":
                        odernumber[1] = "6SL3120-1TE26-0AXX";
                        break;
                    case "10008":
                        odernumber[1] = "6SL3120-1TE28-5AXX";
                        break;
                    case "10009":
                        odernumber[1] = "6SL3120-1TE31-3AXX";
                        break;
                    case "10010":
                        odernumber[1] = "6SL3120-1TE32-0AXX";
                        break;
                    case "10011":
                        // Keys 10011 to 10014 switch the prefix from 6SL3120-1 to 6SL3120-2 while
                        // repeating the middle digits of 10001 to 10004. So the last digit of a
                        // key gives no way to tell the 1 and 2 forms apart.
                        odernumber[1] = "6SL3120-2TE13-0AXX";
                        break;
                    case "10012":
                        odernumber[1] = "6SL3120-2TE15-0AXX";
                        break;
                    case "10013":
                        odernumber[1] = "6SL3120-2TE21-0AXX";
                        break;
                    case "10014":
                        odernumber[1] = "6SL3120-2TE21-8AXX";
                        break;
                    case "10043":
                        odernumber[1] = "6SL3120-2TE21-8ADX";
                        break;
                    // These eighteen keys form nine A/U pairs, and in every pair the U key is
                    // exactly 10 above the A key. For example, "5404" gives "6SL3210-1PB13-0ALX"
                    // and "5414" gives "6SL3210-1PB13-0ULX": the only change is A to U.
                    case "5404":
                        odernumber[1] = "6SL3210-1PB13-0ALX";
                        break;
                    case "5414":
                        odernumber[1] = "6SL3210-1PB13-0ULX";
                        break;
                    case "5405":
                        odernumber[1] = "6SL3210-1PB13-8ALX";
                        break;
                    case "5415":
                        odernumber[1] = "6SL3210-1PB13-8ULX";
                        break;
                    case "5406":
                        odernumber[1] = "6SL3210-1PB15-5ALX";
                        break;
                    case "5416":
                        odernumber[1] = "6SL3210-1PB15-5ULX";
                        break;
                    case "5407":
                        odernumber[1] = "6SL3210-1PB17-4ALX";
                        break;
                    case "5417":
                        odernumber[1] = "6SL3210-1PB17-4ULX";
                        break;
                    case "5408":
                        odernumber[1] = "6SL3210-1PB21-0ALX";
                        break;
                    case "5418":
                        odernumber[1] = "6SL3210-1PB21-0ULX";
                        break;
                    case "5409":
                        odernumber[1] = "6SL3210-1PB21-4ALX";
                        break;
                    case "5419":
                        odernumber[1] = "6SL3210-1PB21-4ULX";
                        break;
                    case "5410":
                        odernumber[1] = "6SL3210-1PB21-8ALX";
                        break;
                    case "5420":
                        odernumber[1] = "6SL3210-1PB21-8ULX";
                        break;
                    // The last two pairs, 5411/5421 and 5412/5422, move from PB to PC strings but
                    // keep the same offset of 10 between the A and U keys.
                    case "5411":
                        odernumber[1] = "6SL3210-1PC22-2ALX";
                        break;
                    case "5421":
                        odernumber[1] = "6SL3210-1PC22-2ULX";
                        break;
                    case "5412":
                        odernumber[1] = "6SL3210-1PC22-8ALX";
                        break;
                    case "5422":
                        odernumber[1] = "6SL3210-1PC22-8ULX";
                        break;
                    // Keys 6001 to 6008 have only the ULX form and no A partner anywhere in this
                    // switch. Eight keys map to eight increasing PC strings, and "6009" falls to
                    // default.
                    case "6001":
                        odernumber[1] = "6SL3210-1PC24-2ULX";
                        break;
                    case "6002":
                        odernumber[1] = "6SL3210-1PC25-4ULX";
                        break;
                    case "6003":
                        odernumber[1] = "6SL3210-1PC26-8ULX";
                        break;
                    case "6004":
                        odernumber[1] = "6SL3210-1PC28-0ULX";
                        break;
                    case "6005":
                        odernumber[1] = "6SL3210-1PC31-1ULX";
                        break;
                    case "6006":
                        odernumber[1] = "6SL3210-1PC31-3ULX";
                        break;
                    case "6007":
                        odernumber[1] = "6SL3210-1PC31-6ULX";
                        break;
                    case "6008":
                        odernumber[1] = "6SL3210-1PC31-8ULX";
                        break;
                    // Keys 5331 to 5341 give the ALX forms. Most ULX partners are 15 higher, for
                    // example 5331/5346 and 5339/5354. Two pairs break that rule: 5337 pairs with
                    // 5365 and 5338 with 5381. So a U key cannot be computed from its A key and
                    // must be looked up here.
                    case "5331":
                        odernumber[1] = "6SL3210-1PE11-8ALX";
                        break;
                    case "5346":
                        odernumber[1] = "6SL3210-1PE11-8ULX";
                        break;
                    case "5332":
                        odernumber[1] = "6SL3210-1PE12-3ALX";
                        break;
                    case "5347":
                        odernumber[1] = "6SL3210-1PE12-3ULX";
                        break;
                    case "5333":
                        odernumber[1] = "6SL3210-1PE13-2ALX";
                        break;
                    case "5348":
                        odernumber[1] = "6SL3210-1PE13-2ULX";
                        break;
                    case "5334":
                        odernumber[1] = "6SL3210-1PE14-3ALX";
                        break;
                    case "5349":
                        odernumber[1] = "6SL3210-1PE14-3ULX";
                        break;
                    case "5335":
                        odernumber[1] = "6SL3210-1PE16-1ALX";
                        break;
                    case "5350":
                        odernumber[1] = "6SL3210-1PE16-1ULX";
                        break;
                    case "5336":
                        odernumber[1] = "6SL3210-1PE18-0ALX";
                        break;
                    case "5351":
                        odernumber[1] = "6SL3210-1PE18-0ULX";
                        break;
                    case "5337":
                        odernumber[1] = "6SL3210-1PE21-1ALX";
                        break;
                    // "5365" is one of the two exceptions to the offset of 15 in this block.
                    // "5352" is not a label, so it returns "-" rather than the 21-1ULX string.
                    case "5365":
                        odernumber[1] = "6SL3210-1PE21-1ULX";
                        break;
                    case "5338":
                        odernumber[1] = "6SL3210-1PE21-4ALX";
                        break;
                    // "5381" is the second exception; it is 43 above its A partner "5338". "5353"
                    // is not a label and returns "-".
                    case "5381":
                        odernumber[1] = "6SL3210-1PE21-4ULX";
                        break;
                    case "5339":
                        odernumber[1] = "6SL3210-1PE21-8ALX";
                        break;
                    case "5354":
                        odernumber[1] = "6SL3210-1PE21-8ULX";
                        break;
                    case "5340":
                        odernumber[1] = "6SL3210-1PE22-7ALX";
                        break;
                    case "5355":
                        odernumber[1] = "6SL3210-1PE22-7ULX";
                        break;
                    case "5341":
                        odernumber[1] = "6SL3210-1PE23-3ALX";
                        break;
                    case "5356":
                        odernumber[1] = "6SL3210-1PE23-3ULX";
                        break;
                    // Keys 6050 to 6062 give ALX strings, and each partner is exactly 20 lower:
                    // 6050/6030 through 6062/6042. The partners of 6050 to 6059 end in ULX. The
                    // partners of 6060 to 6062 end in CLX.
                    case "6050":
                        odernumber[1] = "6SL3210-1PE23-8ALX";
                        break;
                    case "6030":
                        odernumber[1] = "6SL3210-1PE23-8ULX";
                        break;
                    case "6051":
                        odernumber[1] = "6SL3210-1PE24-5ALX";
                        break;
                    case "6031":
                        odernumber[1] = "6SL3210-1PE24-5ULX";
                        break;
                    case "6052":
                        odernumber[1] = "6SL3210-1PE26-0ALX";
                        break;
                    case "6032":
                        odernumber[1] = "6SL3210-1PE26-0ULX";
                        break;
                    case "6053":
                        odernumber[1] = "6SL3210-1PE27-5ALX";
                        break;
                    case "6033":
                        odernumber[1] = "6SL3210-1PE27-5ULX";
                        break;
                    case "6054":
                        odernumber[1] = "6SL3210-1PE28-8ALX";
                        break;
                    case "6034":
                        odernumber[1] = "6SL3210-1PE28-8ULX";
                        break;
                    case "6055":
                        odernumber[1] = "6SL3210-1PE31-1ALX";
                        break;
                    case "6035":
                        odernumber[1] = "6SL3210-1PE31-1ULX";
                        break;
                    case "6056":
                        odernumber[1] = "6SL3210-1PE31-5ALX";
                        break;
                    case "6036":
                        odernumber[1] = "6SL3210-1PE31-5ULX";
                        break;
                    case "6057":
                        odernumber[1] = "6SL3210-1PE31-8ALX";
                        break;
                    case "6037":
                        odernumber[1] = "6SL3210-1PE31-8ULX";
                        break;
                    case "6058":
                        odernumber[1] = "6SL3210-1PE32-1ALX";
                        break;
                    case "6038":
                        odernumber[1] = "6SL3210-1PE32-1ULX";
                        break;
                    case "6059":
                        odernumber[1] = "6SL3210-1PE32-5ALX";
                        break;
                    case "6039":
                        odernumber[1] = "6SL3210-1PE32-5ULX";
                        break;
                    case "6060":
                        odernumber[1] = "6SL3210-1PE33-0ALX";
                        break;
                    // From here the lower key of each pair returns a CLX string instead of ULX,
                    // though the offset of 20 still holds. For example, "6040" gives
                    // "6SL3210-1PE33-0CLX", paired with "6060" giving "6SL3210-1PE33-0ALX".
                    case "6040":
                        odernumber[1] = "6SL3210-1PE33-0CLX";
                        break;
                    case "6061":
                        odernumber[1] = "6SL3210-1PE33-7ALX";
                        break;
                    case "6041":
                        odernumber[1] = "6SL3210-1PE33-7CLX";
                        break;
                    case "6062":
                        odernumber[1] = "6SL3210-1PE34-8ALX";
                        break;
                    case "6042":
                        odernumber[1] = "6SL3210-1PE34-8CLX";
                        break;
                    // Keys 6117 to 6120 give ALX strings, and each ULX partner is only 4 lower:
                    // 6117/6113 through 6120/6116. This offset differs from the blocks on either
                    // side, so every key in this area has to be checked against its own case
                    // label.
                    case "6117":
                        odernumber[1] = "6SL3210-1PH15-0ALX";
                        break;
                    case "6113":
                        odernumber[1] = "6SL3210-1PH15-0ULX";
                        break;
                    case "6118":
                        odernumber[1] = "6SL3210-1PH16-3ALX";
                        break;
                    case "6114":
                        odernumber[1] = "6SL3210-1PH16-3ULX";
                        break;
                    case "6119":
                        odernumber[1] = "6SL3210-1PH18-3ALX";
                        break;
                    case "6115":
                        odernumber[1] = "6SL3210-1PH18-3ULX";
                        break;
                    case "6120":
                        odernumber[1] = "6SL3210-1PH21-1ALX";
                        break;
                    case "6116":
                        odernumber[1] = "6SL3210-1PH21-1ULX";
                        break;
                    // Keys 6101 to 6112 are lower than 6117 to 6120, yet their strings come later
                    // in text order, so key order and string order diverge here. Each ULX partner
                    // is 20 lower: 6101/6081 through 6112/6092.
                    case "6101":
                        odernumber[1] = "6SL3210-1PH21-4ALX";
                        break;
                    case "6081":
                        odernumber[1] = "6SL3210-1PH21-4ULX";
                        break;
                    case "6102":
                        odernumber[1] = "6SL3210-1PH22-0ALX";
                        break;
                    case "6082":
                        odernumber[1] = "6SL3210-1PH22-0ULX";
                        break;
                    case "6103":
                        odernumber[1] = "6SL3210-1PH22-3ALX";
                        break;
                    case "6083":
                        odernumber[1] = "6SL3210-1PH22-3ULX";
                        break;
                    case "6104":
                        odernumber[1] = "6SL3210-1PH22-7ALX";
                        break;
                    case "6084":
                        odernumber[1] = "6SL3210-1PH22-7ULX";
                        break;
                    case "6105":
                        odernumber[1] = "6SL3210-1PH23-5ALX";
                        break;
                    case "6085":
                        odernumber[1] = "6SL3210-1PH23-5ULX";
                        break;
                    case "6106":
                        odernumber[1] = "6SL3210-1PH24-2ALX";
                        break;
                    case "6086":
                        odernumber[1] = "6SL3210-1PH24-2ULX";
                        break;
                    case "6107":
                        odernumber[1] = "6SL3210-1PH25-2ALX";
                        break;
                    case "6087":
                        odernumber[1] = "6SL3210-1PH25-2ULX";
                        break;
                    case "6108":
                        odernumber[1] = "6SL3210-1PH26-2ALX";
                        break;
                    case "6088":
                        odernumber[1] = "6SL3210-1PH26-2ULX";
                        break;
                    case "6109":
                        odernumber[1] = "6SL3210-1PH28-0ALX";
                        break;
                    case "6089":
                        odernumber[1] = "6SL3210-1PH28-0ULX";
                        break;
                    case "6110":
                        odernumber[1] = "6SL3210-1PH31-0ALX";
                        break;
                    case "6090":
                        odernumber[1] = "6SL3210-1PH31-0ULX";
                        break;
                    case "6111":
                        odernumber[1] = "6SL3210-1PH31-2ALX";
                        break;
                    case "6091":
                        odernumber[1] = "6SL3210-1PH31-2ULX";
                        break;
                    case "6112":
                        odernumber[1] = "6SL3210-1PH31-4ALX";
                        break;
                    case "6092":
                        odernumber[1] = "6SL3210-1PH31-4ULX";
                        break;
                    // Keys 6093 to 6095 follow the ULX run 6081 to 6092 but return CLX strings and
                    // have no ALX partner. "6096" is not a label and returns "-".
                    case "6093":
                        odernumber[1] = "6SL3210-1PH31-7CLX";
                        break;
                    case "6094":
                        odernumber[1] = "6SL3210-1PH32-1CLX";
                        break;
                    case "6095":
                        odernumber[1] = "6SL3210-1PH32-5CLX";
                        break;
                    // The three SB pairs use an offset of 3, with the U key lower: 5241/5238,
                    // 5242/5239 and 5243/5240. Each pair's strings differ only in AXX versus UXX.
                    case "5241":
                        odernumber[1] = "6SL3210-1SB11-0AXX";
                        break;
                    case "5238":
                        odernumber[1] = "6SL3210-1SB11-0UXX";
                        break;
                    case "5242":
                        odernumber[1] = "6SL3210-1SB12-3AXX";
                        break;
                    case "5239":
                        odernumber[1] = "6SL3210-1SB12-3UXX";
                        break;
                    case "5243":
                        odernumber[1] = "6SL3210-1SB14-0AXX";
                        break;
                    case "5240":
                        odernumber[1] = "6SL3210-1SB14-0UXX";
                        break;
                    // The first five SE pairs use an offset of 5, from 5205/5200 to 5209/5204. The
                    // U keys 5200 to 5204 form a contiguous run, as do the A keys 5205 to 5209.
                    case "5205":
                        odernumber[1] = "6SL3210-1SE11-3AXX";
                        break;
                    case "5200":
                        odernumber[1] = "6SL3210-1SE11-3UXX";
                        break;
                    case "5206":
                        odernumber[1] = "6SL3210-1SE11-7AXX";
                        break;
                    case "5201":
                        odernumber[1] = "6SL3210-1SE11-7UXX";
                        break;
                    case "5207":
                        odernumber[1] = "6SL3210-1SE12-2AXX";
                        break;
                    case "5202":
                        odernumber[1] = "6SL3210-1SE12-2UXX";
                        break;
                    case "5208":
                        odernumber[1] = "6SL3210-1SE13-1AXX";
                        break;
                    case "5203":
                        odernumber[1] = "6SL3210-1SE13-1UXX";
                        break;
                    case "5209":
                        odernumber[1] = "6SL3210-1SE14-1AXX";
                        break;
                    case "5204":
                        odernumber[1] = "6SL3210-1SE14-1UXX";
                        break;
                    // From 5213 onward the SE pairs switch to an offset of 3 in groups of three:
                    // 5213 to 5215 with 5210 to 5212, 5219 to 5221 with 5216 to 5218, and 5225 to
                    // 5227 with 5222 to 5224.
                    case "5213":
                        odernumber[1] = "6SL3210-1SE16-0AXX";
                        break;
                    case "5210":
                        odernumber[1] = "6SL3210-1SE16-0UXX";
                        break;
                    case "5214":
                        odernumber[1] = "6SL3210-1SE17-7AXX";
                        break;
                    case "5211":
                        odernumber[1] = "6SL3210-1SE17-7UXX";
                        break;
                    case "5215":
                        odernumber[1] = "6SL3210-1SE21-0AXX";
                        break;
                    case "5212":
                        odernumber[1] = "6SL3210-1SE21-0UXX";
                        break;
                    case "5219":
                        odernumber[1] = "6SL3210-1SE21-8AXX";
                        break;
                    case "5216":
                        odernumber[1] = "6SL3210-1SE21-8UXX";
                        break;
                    case "5220":
                        odernumber[1] = "6SL3210-1SE22-5AXX";
                        break;
                    case "5217":
                        odernumber[1] = "6SL3210-1SE22-5UXX";
                        break;
                    case "5221":
                        odernumber[1] = "6SL3210-1SE23-2AXX";
                        break;
                    case "5218":
                        odernumber[1] = "6SL3210-1SE23-2UXX";
                        break;
                    case "5225":
                        odernumber[1] = "6SL3210-1SE23-8AXX";
                        break;
                    case "5222":
                        odernumber[1] = "6SL3210-1SE23-8UXX";
                        break;
                    case "5226":
                        odernumber[1] = "6SL3210-1SE24-5AXX";
                        break;
                    case "5223":
                        odernumber[1] = "6SL3210-1SE24-5UXX";
                        break;
                    case "5227":
                        odernumber[1] = "6SL3210-1SE26-0AXX";
                        break;
                    case "5224":
                        odernumber[1] = "6SL3210-1SE26-0UXX";
                        break;
                    // Only these two pairs, 5230/5228 and 5231/5229, use an offset of 2. The next
                    // group goes back to 3 with 5235 to 5237 and 5232 to 5234. Each offset has to
                    // be read from the labels, not carried over from the previous group.
                    case "5230":
                        odernumber[1] = "6SL3210-1SE27-5AXX";
                        break;
                    case "5228":
                        odernumber[1] = "6SL3210-1SE27-5UXX";
                        break;
                    case "5231":
                        odernumber[1] = "6SL3210-1SE31-0AXX";
                        break;
                    case "5229":
                        odernumber[1] = "6SL3210-1SE31-0UXX";
                        break;
                    case "5235":
                        odernumber[1] = "6SL3210-1SE31-1AXX";
                        break;
                    case "5232":
                        odernumber[1] = "6SL3210-1SE31-1UXX";
                        break;
                    case "5236":
                        odernumber[1] = "6SL3210-1SE31-5AXX";
                        break;
                    case "5233":
                        odernumber[1] = "6SL3210-1SE31-5UXX";
                        break;
                    case "5237":
                        odernumber[1] = "6SL3210-1SE31-8AXX";
                        break;
                    case "5234":
                        odernumber[1] = "6SL3210-1SE31-8UXX";
                        break;
                    // Keys 14001 to 14006 are contiguous. The strings do not follow one even step:
                    // "14005" gives TE35-0 and "14006" gives TE37-5. The TG keys that follow skip
                    // numbers, so "14017" and "14019" return "-".
                    case "14001":
                        odernumber[1] = "6SL3310-1TE32-1AAX";
                        break;
                    case "14002":
                        odernumber[1] = "6SL3310-1TE32-6AAX";
                        break;
                    case "14003":
                        odernumber[1] = "6SL3310-1TE33-1AAX";
                        break;
                    case "14004":
                        odernumber[1] = "6SL3310-1TE33-8AAX";
                        break;
                    case "14005":
                        odernumber[1] = "6SL3310-1TE35-0AAX";
                        break;
                    case "14006":
                        odernumber[1] = "6SL3310-1TE37-5AAX";
                        break;
                    case "14016":
                        odernumber[1] = "6SL3310-1TG32-6AAX";
                        break;
                    case "14018":
                        odernumber[1] = "6SL3310-1TG34-1AAX";
                        break;
                    case "14020":
                        odernumber[1] = "6SL3310-1TG35-8AAX";
                        break;
                    // Keys 14501 to 14511 form a contiguous run of eleven 6SL3320-1TE strings, all
                    // ending in AXX.
                    case "14501":
                        odernumber[1] = "6SL3320-1TE32-1AXX";
                        break;
                    case "14502":
                        odernumber[1] = "6SL3320-1TE32-6AXX";
                        break;
                    case "14503":
                        odernumber[1] = "6SL3320-1TE33-1AXX";
                        break;
                    case "14504":
                        odernumber[1] = "6SL3320-1TE33-8AXX";
                        break;
                    case "14505":
                        odernumber[1] = "6SL3320-1TE35-0AXX";
                        break;
                    case "14506":
                        odernumber[1] = "6SL3320-1TE36-1AXX";
                        break;
                    case "14507":
                        odernumber[1] = "6SL3320-1TE37-5AXX";
                        break;
                    case "14508":
                        odernumber[1] = "6SL3320-1TE38-4AXX";
                        break;
                    case "14509":
                        odernumber[1] = "6SL3320-1TE41-0AXX";
                        break;
                    case "14510":
                        odernumber[1] = "6SL3320-1TE41-2AXX";
                        break;
                    case "14511":
                        odernumber[1] = "6SL3320-1TE41-4AXX";
                        break;
                    // "14530" stands alone outside the 14501 to 14511 run. It repeats the middle
                    // digits of "14511" but ends in ASX, so the two keys return strings that
                    // differ only in that ending.
                    case "14530":
                        odernumber[1] = "6SL3320-1TE41-4ASX";
                        break;
                    // Keys 14712 to 14728 give TG strings. Each of 14712 to 14727 is 200 above a
                    // TH key, 14512 to 14527, whose string differs only in G versus H. For
                    // example, "14720" gives TG34-1 and "14520" gives TH34-1. "14728" has no
                    // partner, because "14528" is not a label.
                    case "14712":
                        odernumber[1] = "6SL3320-1TG28-5AXX";
                        break;
                    case "14713":
                        odernumber[1] = "6SL3320-1TG31-0AXX";
                        break;
                    case "14714":
                        odernumber[1] = "6SL3320-1TG31-2AXX";
                        break;
                    case "14715":
                        odernumber[1] = "6SL3320-1TG31-5AXX";
                        break;
                    case "14716":
                        odernumber[1] = "6SL3320-1TG31-8AXX";
                        break;
                    case "14717":
                        odernumber[1] = "6SL3320-1TG32-2AXX";
                        break;
                    case "14718":
                        odernumber[1] = "6SL3320-1TG32-6AXX";
                        break;
                    case "14719":
                        odernumber[1] = "6SL3320-1TG33-3AXX";
                        break;
                    case "14720":
                        odernumber[1] = "6SL3320-1TG34-1AXX";
                        break;
                    case "14721":
                        odernumber[1] = "6SL3320-1TG34-7AXX";
                        break;
                    case "14722":
                        odernumber[1] = "6SL3320-1TG35-8AXX";
                        break;
                    case "14723":
                        odernumber[1] = "6SL3320-1TG37-4AXX";
                        break;
                    case "14724":
                        odernumber[1] = "6SL3320-1TG38-1AXX";
                        break;
                    case "14725":
                        odernumber[1] = "6SL3320-1TG38-8AXX";
                        break;
                    case "14726":
                        odernumber[1] = "6SL3320-1TG41-0AXX";
                        break;
                    case "14727":
                        odernumber[1] = "6SL3320-1TG41-3AXX";
                        break;
                    case "14728":
                        odernumber[1] = "6SL3320-1TG41-5AXX";
                        break;
                    // This TH run follows 14511 numerically but is listed after the TG run.
                    // Listing order has no effect on matching, and "14512" is still found.
                    case "14512":
                        odernumber[1] = "6SL3320-1TH28-5AXX";
                        break;
                    case "14513":
                        odernumber[1] = "6SL3320-1TH31-0AXX";
                        break;
                    case "14514":
                        odernumber[1] = "6SL3320-1TH31-2AXX";
                        break;
                    case "14515":
                        odernumber[1] = "6SL3320-1TH31-5AXX";
                        break;
                    case "14516":
                        odernumber[1] = "6SL3320-1TH31-8AXX";
                        break;
                    case "14517":
                        odernumber[1] = "6SL3320-1TH32-2AXX";
                        break;
                    case "14518":
                        odernumber[1] = "6SL3320-1TH32-6AXX";
                        break;
                    case "14519":
                        odernumber[1] = "6SL3320-1TH33-3AXX";
                        break;
                    case "14520":
                        odernumber[1] = "6SL3320-1TH34-1AXX";
                        break;
                    case "14521":
                        odernumber[1] = "6SL3320-1TH34-7AXX";
                        break;
                    case "14522":
                        odernumber[1] = "6SL3320-1TH35-8AXX";
                        break;
                    case "14523":
                        odernumber[1] = "6SL3320-1TH37-4AXX";
                        break;
                    case "14524":
                        odernumber[1] = "6SL3320-1TH38-1AXX";
                        break;
                    case "14525":
                        odernumber[1] = "6SL3320-1TH38-8AXX";
                        break;
                    case "14526":
                        odernumber[1] = "6SL3320-1TH41-0AXX";
                        break;
                    case "14527":
                        odernumber[1] = "6SL3320-1TH41-3AXX";
                        break;
                    // Keys 17201 to 17209 are a contiguous run of nine, all with the 6SL3321
                    // prefix found only here.
                    case "17201":
                        odernumber[1] = "6SL3321-1TE36-6AXX";
                        break;
                    case "17202":
                        odernumber[1] = "6SL3321-1TE37-4AXX";
                        break;
                    case "17203":
                        odernumber[1] = "6SL3321-1TE38-1AXX";
                        break;
                    case "17204":
                        odernumber[1] = "6SL3321-1TE38-8AXX";
                        break;
                    case "17205":
                        odernumber[1] = "6SL3321-1TE41-0AXX";
                        break;
                    case "17206":
                        odernumber[1] = "6SL3321-1TE41-1AXX";
                        break;
                    case "17207":
                        odernumber[1] = "6SL3321-1TE41-2AXX";
                        break;
                    case "17208":
                        odernumber[1] = "6SL3321-1TE41-3AXX";
                        break;
                    case "17209":
                        odernumber[1] = "6SL3321-1TE41-5AXX";
                        break;
                    // Keys 10301 to 10304 and 10310 to 10312 leave a gap: "10305" to "10309" match
                    // no label and return "-". The second group switches the prefix from 6SL3420-1
                    // to 6SL3420-2.
                    case "10301":
                        odernumber[1] = "6SL3420-1TE13-0AXX";
                        break;
                    case "10302":
                        odernumber[1] = "6SL3420-1TE15-0AXX";
                        break;
                    case "10303":
                        odernumber[1] = "6SL3420-1TE21-0AXX";
                        break;
                    case "10304":
                        odernumber[1] = "6SL3420-1TE21-8AXX";
                        break;
                    case "10310":
                        odernumber[1] = "6SL3420-2TE11-7AXX";
                        break;
                    case "10311":
                        odernumber[1] = "6SL3420-2TE13-0AXX";
                        break;
                    case "10312":
                        odernumber[1] = "6SL3420-2TE15-0AXX";
                        break;
                    // Only 10035, 10036 and 10038 are listed in this group, so "10037" falls to
                    // default and returns "-".
                    case "10035":
                        odernumber[1] = "6SL3130-1TE22-0AXX";
                        break;
                    case "10036":
                        odernumber[1] = "6SL3130-1TE24-0AXX";
                        break;
                    case "10038":
                        odernumber[1] = "6SL3130-1TE31-0AXX";
                        break;
                    // Keys 18001 to 18005 return 6SL3330-1TE strings ending in AXX. Their strings
                    // do not match the middle digits of the TG keys 18011 to 18015, so no offset
                    // links these two runs.
                    case "18001":
                        odernumber[1] = "6SL3330-1TE34-2AXX";
                        break;
                    case "18002":
                        odernumber[1] = "6SL3330-1TE35-3AXX";
                        break;
                    case "18003":
                        odernumber[1] = "6SL3330-1TE38-2AXX";
                        break;
                    case "18004":
                        odernumber[1] = "6SL3330-1TE41-2AXX";
                        break;
                    case "18005":
                        odernumber[1] = "6SL3330-1TE41-5AXX";
                        break;
                    // "18501" ends in AAX rather than the AXX of 18001 to 18005. Its partner
                    // "18511", listed further down, is 10 higher and returns the same text with TG
                    // in place of TE.
                    case "18501":
                        odernumber[1] = "6SL3330-1TE41-8AAX";
                        break;
                    // Keys 18011 to 18015 give 6SL3330-1TG strings ending in AAX. Their middle
                    // digits run 33-0, 34-3, 36-8, 41-1 and 41-4, and none of these values appears
                    // in the TE run above.
                    case "18011":
                        odernumber[1] = "6SL3330-1TG33-0AAX";
                        break;
                    case "18012":
                        odernumber[1] = "6SL3330-1TG34-3AAX";
                        break;
                    case "18013":
                        odernumber[1] = "6SL3330-1TG36-8AAX";
                        break;
                    case "18014":
                        odernumber[1] = "6SL3330-1TG41-1AAX";
                        break;
                    case "18015":
                        odernumber[1] = "6SL3330-1TG41-4AAX";
                        break;
                    case "18511":
                        odernumber[1] = "6SL3330-1TG41-8AAX";
                        break;
                    // Keys 10025 to 10027 form a short contiguous run with the 6SL3130-6TE prefix,
                    // next to the 10015 to 10019 run that uses 6SL3130-7TE.
                    case "10025":
                        odernumber[1] = "6SL3130-6TE21-6AAX";
                        break;
                    case "10026":
                        odernumber[1] = "6SL3130-6TE23-6AAX";
                        break;
                    case "10027":
                        odernumber[1] = "6SL3130-6TE25-5AAX";
                        break;
                    // Keys 17003 to 17007 give TE strings, followed by 17012 and 17014 to 17017
                    // giving TG strings. "17008" to "17011" and "17013" match no label and return
                    // "-".
                    case "17003":
                        odernumber[1] = "6SL3330-6TE35-5AAX";
                        break;
                    case "17004":
                        odernumber[1] = "6SL3330-6TE37-3AAX";
                        break;
                    case "17005":
                        odernumber[1] = "6SL3330-6TE41-1AAX";
                        break;
                    case "17006":
                        odernumber[1] = "6SL3330-6TE41-3AAX";
                        break;
                    case "17007":
                        odernumber[1] = "6SL3330-6TE41-7AAX";
                        break;
                    case "17012":
                        odernumber[1] = "6SL3330-6TG32-4AAX";
                        break;
                    case "17014":
                        odernumber[1] = "6SL3330-6TG35-5AAX";
                        break;
                    case "17015":
                        odernumber[1] = "6SL3330-6TG38-8AAX";
                        break;
                    case "17016":
                        odernumber[1] = "6SL3330-6TG41-2AAX";
                        break;
                    case "17017":
                        odernumber[1] = "6SL3330-6TG41-7AAX";
                        break;
                    // "10325" is the only key here that returns a 6SL3430 string. It shares its
                    // middle digits with "10025", but the two keys are not otherwise related by
                    // any offset.
                    case "10325":
                        odernumber[1] = "6SL3430-6TE21-6AXX";
                        break;
                    // "10031" is listed before "10030", which again shows that case order is free.
                    // The three keys give 6SL5130 strings that differ only in the last two letters
                    // and the middle digits.
                    case "10031":
                        odernumber[1] = "6SL5130-6UE21-6ADX";
                        break;
                    case "10030":
                        odernumber[1] = "6SL5130-6UE22-4ACX";
                        break;
                    case "10032":
                        odernumber[1] = "6SL5130-6UE22-4ADX";
                        break;
                    // Keys 5631 to 5635 each have four variants. AF1 uses the base key, AF2 adds
                    // 40, UF1 adds 15 and UF2 adds 50. For example, "5631", "5671", "5646" and
                    // "5681" give the 11-8 string ending in AF1, AF2, UF1 and UF2.
                    case "5631":
                        odernumber[1] = "6SL3210-1KE11-8AF1";
                        break;
                    case "5671":
                        odernumber[1] = "6SL3210-1KE11-8AF2";
                        break;
                    case "5646":
                        odernumber[1] = "6SL3210-1KE11-8UF1";
                        break;
                    case "5681":
                        odernumber[1] = "6SL3210-1KE11-8UF2";
                        break;
                    case "5632":
                        odernumber[1] = "6SL3210-1KE12-3AF1";
                        break;
                    case "5672":
                        odernumber[1] = "6SL3210-1KE12-3AF2";
                        break;
                    case "5647":
                        odernumber[1] = "6SL3210-1KE12-3UF1";
                        break;
                    case "5682":
                        odernumber[1] = "6SL3210-1KE12-3UF2";
                        break;
                    case "5633":
                        odernumber[1] = "6SL3210-1KE13-2AF1";
                        break;
                    case "5673":
                        odernumber[1] = "6SL3210-1KE13-2AF2";
                        break;
                    case "5648":
                        odernumber[1] = "6SL3210-1KE13-2UF1";
                        break;
                    case "5683":
                        odernumber[1] = "6SL3210-1KE13-2UF2";
                        break;
                    case "5634":
                        odernumber[1] = "6SL3210-1KE14-3AF1";
                        break;
                    case "5674":
                        odernumber[1] = "6SL3210-1KE14-3AF2";
                        break;
                    case "5649":
                        odernumber[1] = "6SL3210-1KE14-3UF1";
                        break;
                    case "5684":
                        odernumber[1] = "6SL3210-1KE14-3UF2";
                        break;
                    case "5635":
                        odernumber[1] = "6SL3210-1KE15-8AF1";
                        break;
                    case "5675":
                        odernumber[1] = "6SL3210-1KE15-8AF2";
                        break;
                    case "5650":
                        odernumber[1] = "6SL3210-1KE15-8UF1";
                        break;
                    case "5685":
                        odernumber[1] = "6SL3210-1KE15-8UF2";
                        break;
                    // From 5636 to 5642 only the F1 variants exist. The UF1 partner is still 15
                    // higher, 5651 to 5657, but keys such as "5676" or "5686" are not labels and
                    // return "-".
                    case "5636":
                        odernumber[1] = "6SL3210-1KE17-5AF1";
                        break;
                    case "5651":
                        odernumber[1] = "6SL3210-1KE17-5UF1";
                        break;
                    case "5637":
                        odernumber[1] = "6SL3210-1KE18-8AF1";
                        break;
                    case "5652":
                        odernumber[1] = "6SL3210-1KE18-8UF1";
                        break;
                    case "5638":
                        odernumber[1] = "6SL3210-1KE21-3AF1";
                        break;
                    case "5653":
                        odernumber[1] = "6SL3210-1KE21-3UF1";
                        break;
                    case "5639":
                        odernumber[1] = "6SL3210-1KE21-7AF1";
                        break;
                    case "5654":
                        odernumber[1] = "6SL3210-1KE21-7UF1";
                        break;
                    case "5640":
                        odernumber[1] = "6SL3210-1KE22-6AF1";
                        break;
                    case "5655":
                        odernumber[1] = "6SL3210-1KE22-6UF1";
                        break;
                    case "5641":
                        odernumber[1] = "6SL3210-1KE23-2AF1";
                        break;
                    case "5656":
                        odernumber[1] = "6SL3210-1KE23-2UF1";
                        break;
                    case "5642":
                        odernumber[1] = "6SL3210-1KE23-8AF1";
                        break;
                    case "5657":
                        odernumber[1] = "6SL3210-1KE23-8UF1";
                        break;
                    // The last block reverses the direction of the offset. Each AF1 key from 5714
                    // to 5722 has a UF1 partner exactly 14 lower, 5700 to 5708. For example,
                    // "5718" gives "6SL3210-1KE31-1AF1" and "5704" gives "6SL3210-1KE31-1UF1".
                    case "5714":
                        odernumber[1] = "6SL3210-1KE24-4AF1";
                        break;
                    case "5700":
                        odernumber[1] = "6SL3210-1KE24-4UF1";
                        break;
                    case "5715":
                        odernumber[1] = "6SL3210-1KE26-0AF1";
                        break;
                    case "5701":
                        odernumber[1] = "6SL3210-1KE26-0UF1";
                        break;
                    case "5716":
                        odernumber[1] = "6SL3210-1KE27-0AF1";
                        break;
                    case "5702":
                        odernumber[1] = "6SL3210-1KE27-0UF1";
                        break;
                    case "5717":
                        odernumber[1] = "6SL3210-1KE28-4AF1";
                        break;
                    case "5703":
                        odernumber[1] = "6SL3210-1KE28-4UF1";
                        break;
                    case "5718":
                        odernumber[1] = "6SL3210-1KE31-1AF1";
                        break;
                    case "5704":
                        odernumber[1] = "6SL3210-1KE31-1UF1";
                        break;
                    case "5719":
                        odernumber[1] = "6SL3210-1KE31-4AF1";
                        break;
                    case "5705":
                        odernumber[1] = "6SL3210-1KE31-4UF1";
                        break;
                    case "5720":
                        odernumber[1] = "6SL3210-1KE31-7AF1";
                        break;
                    case "5706":
                        odernumber[1] = "6SL3210-1KE31-7UF1";
                        break;
                    case "5721":
                        odernumber[1] = "6SL3210-1KE32-1AF1";
                        break;
                    case "5707":
                        odernumber[1] = "6SL3210-1KE32-1UF1";
                        break;
                    case "5722":
                        odernumber[1] = "6SL3210-1KE32-4AF1";
                        break;
                    case "5708":
                        odernumber[1] = "6SL3210-1KE32-4UF1";
                        break;
                    // Any second-element value not listed, including null, "" or a neighbour of a
                    // listed key such as "5709", ends here. Because no listed entry returns "-", a
                    // caller can test result[1] == "-" to detect a miss independently of
                    // result[0].
                    default:
                        odernumber[1] = "-";
                        break;
                }

                //序号0=odernumber[0]
                //序号1代码=odernumber[1]
                return odernumber;
            }
        }
    }
}
