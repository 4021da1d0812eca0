// Stand-in for the GENRSA grouping program that GENRSA1.AppelDllExternes calls.
namespace GENRSA1
{
    public static class AppelDllExternes
    {
        public static int goGenrsa(string sFichier, string sFicMsg, string sFicErr, string sFicLog, int iMode, string sFicGnm, string sFicGnf, string sRepTables, string sRepTravail, int iOption, string sVersion, string sFicVen, string sFicListeUm, string sFicMetaSupprim, string sFicLogUm, string sFicSejNonAutor)
        {
            throw new System.NotImplementedException("issue 6: Traitement RSF");
        }
    }
}
