// Stand-in for the maker's helper library SWTOOLS: only the helpers that the dialog calls,
// written from its calls.
namespace SWTOOLS
{
    using System;
    using System.Globalization;

    //************************************************************************
    public static class swtools
    {
        //************************************************************************
        /// <summary>
        /// The Index-th piece of Text (0 = first) that follows Anfang and runs to Ende, with Ende
        /// itself at its end when MitEnde is set. Empty where nothing is found.
        /// </summary>
        public static string GetEintrag( string Text, int Index, string Anfang, string Ende, bool MitEnde )
        {
            int Pos = 0;
            for (int i = 0; ; i++)
            {
                int Start = Text.IndexOf(Anfang, Pos, StringComparison.Ordinal);
                if (Start < 0)
                    return string.Empty;
                Start += Anfang.Length;
                int Stop = Text.IndexOf(Ende, Start, StringComparison.Ordinal);
                if (Stop < 0)
                    return string.Empty;
                if (i == Index)
                    return Text.Substring(Start, Stop - Start + (MitEnde ? Ende.Length : 0));
                Pos = Stop + Ende.Length;
            }
        }
        //************************************************************************
        /// <summary>
        /// A version text such as "1.05" as its number (105).
        /// </summary>
        public static int GetIntVersion( string Version )
        {
            return (int)Math.Round(decimal.Parse(Version, CultureInfo.InvariantCulture) * 100m);
        }
        //************************************************************************
        /// <summary>
        /// A version number such as 105 as its text ("1.05").
        /// </summary>
        public static string GetStrVersion( ushort Version )
        {
            return (Version / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
