// Placeholder table for the strings that the first commit hides behind af.ao: each member
// returns a placeholder of its own ("ao.<member>.<number>"), never the hidden value.
namespace af
{
    /// <summary>
    /// Each member takes no argument and returns a fixed string built from the class name, the
    /// member's own name and a running count, so a call always gives the same text and no two
    /// members give the same one.
    /// </summary>
    internal static class ao
    {
        public static string a() => "ao.a.1";
        /// <summary>
        /// Member names differ by case alone, so C and c are separate members with different
        /// strings, and changing a letter's case picks another value.
        /// </summary>
        public static string C() => "ao.C.2";
        public static string c() => "ao.c.3";
        public static string D() => "ao.D.4";
        public static string d() => "ao.d.5";
        public static string E() => "ao.E.6";
        public static string e() => "ao.e.7";
        public static string F() => "ao.F.8";
        public static string f() => "ao.f.9";
        public static string G() => "ao.G.10";
        public static string g() => "ao.g.11";
        public static string H() => "ao.H.12";
        public static string h() => "ao.h.13";
        public static string I() => "ao.I.14";
        public static string i() => "ao.i.15";
        public static string J() => "ao.J.16";
        public static string q() => "ao.q.17";
        public static string R() => "ao.R.18";
        public static string r() => "ao.r.19";
        public static string S() => "ao.S.20";
        public static string s() => "ao.s.21";
        public static string T() => "ao.T.22";
        public static string t() => "ao.t.23";
        public static string U() => "ao.U.24";
        public static string u() => "ao.u.25";
        public static string v() => "ao.v.26";
        public static string Z() => "ao.Z.27";
        public static string z() => "ao.z.28";
        public static string aA() => "ao.aA.29";
        public static string aa() => "ao.aa.30";
        public static string aB() => "ao.aB.31";
        public static string ab() => "ao.ab.32";
        public static string aC() => "ao.aC.33";
        public static string ac() => "ao.ac.34";
        public static string ad() => "ao.ad.36";
        public static string aE() => "ao.aE.37";
        public static string ae() => "ao.ae.38";
        public static string aF() => "ao.aF.39";
    }
}
