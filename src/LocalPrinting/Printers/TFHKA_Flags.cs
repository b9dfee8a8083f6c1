/*
 * Supplies sixty-four named string constants, FLAG00 through FLAG63, each holding exactly the same
 * text as its own name, so other code can refer to these values by member name instead of
 * repeating string literals.
 */
namespace LocalPrinting.Printers
{
    /// <summary>
    /// Declares no fields other than constants and no methods, so callers never need an instance
    /// and read values directly, for example TFHKA_Flags.FLAG05.
    /// </summary>
    public class TFHKA_Flags
    {
		/// <summary>
		/// Because these are const, the compiler copies each value into every calling assembly at
		/// build time, so changing one here takes effect in other assemblies only after they are
		/// rebuilt.
		/// </summary>
		public const string FLAG00 = "FLAG00";

		public const string FLAG01 = "FLAG01";

		public const string FLAG02 = "FLAG02";

		public const string FLAG03 = "FLAG03";

		public const string FLAG04 = "FLAG04";

		public const string FLAG05 = "FLAG05";

		public const string FLAG06 = "FLAG06";

		public const string FLAG07 = "FLAG07";

		public const string FLAG08 = "FLAG08";

		public const string FLAG09 = "FLAG09";

		/// <summary>
		/// Suffixes are zero-padded to two digits, so ordinal string order matches numeric order:
		/// "FLAG09" sorts before "FLAG10".
		/// </summary>
		public const string FLAG10 = "FLAG10";

		public const string FLAG11 = "FLAG11";

		public const string FLAG12 = "FLAG12";

		public const string FLAG13 = "FLAG13";

		public const string FLAG14 = "FLAG14";

		public const string FLAG15 = "FLAG15";

		public const string FLAG16 = "FLAG16";

		public const string FLAG17 = "FLAG17";

		public const string FLAG18 = "FLAG18";

		public const string FLAG19 = "FLAG19";

		public const string FLAG20 = "FLAG20";

		public const string FLAG21 = "FLAG21";

		public const string FLAG22 = "FLAG22";

		public const string FLAG23 = "FLAG23";

		public const string FLAG24 = "FLAG24";

		public const string FLAG25 = "FLAG25";

		public const string FLAG26 = "FLAG26";

		public const string FLAG27 = "FLAG27";

		public const string FLAG28 = "FLAG28";

		public const string FLAG29 = "FLAG29";

		public const string FLAG30 = "FLAG30";

		public const string FLAG31 = "FLAG31";

		public const string FLAG32 = "FLAG32";

		public const string FLAG33 = "FLAG33";

		public const string FLAG34 = "FLAG34";

		public const string FLAG35 = "FLAG35";

		public const string FLAG36 = "FLAG36";

		public const string FLAG37 = "FLAG37";

		public const string FLAG38 = "FLAG38";

		public const string FLAG39 = "FLAG39";

		public const string FLAG40 = "FLAG40";

		public const string FLAG41 = "FLAG41";

		public const string FLAG42 = "FLAG42";

		public const string FLAG43 = "FLAG43";

		public const string FLAG44 = "FLAG44";

		public const string FLAG45 = "FLAG45";

		public const string FLAG46 = "FLAG46";

		public const string FLAG47 = "FLAG47";

		public const string FLAG48 = "FLAG48";

		public const string FLAG49 = "FLAG49";

		public const string FLAG50 = "FLAG50";

		public const string FLAG51 = "FLAG51";

		public const string FLAG52 = "FLAG52";

		public const string FLAG53 = "FLAG53";

		public const string FLAG54 = "FLAG54";

		public const string FLAG55 = "FLAG55";

		public const string FLAG56 = "FLAG56";

		public const string FLAG57 = "FLAG57";

		public const string FLAG58 = "FLAG58";

		public const string FLAG59 = "FLAG59";

		public const string FLAG60 = "FLAG60";

		public const string FLAG61 = "FLAG61";

		public const string FLAG62 = "FLAG62";

		/// <summary>
		/// FLAG63 ends the sequence, which runs without gaps from 00 to 63.
		/// </summary>
		public const string FLAG63 = "FLAG63";
	}
}
