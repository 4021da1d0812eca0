using System;

namespace any2cvs
{
    /// <summary>
    /// Conversion d'un fichier à largeur fixe en fichier délimité et sa description.
    /// </summary>
    public class AnyToCvs
    {
        public int lance_any2cvs(string sFichier, string sFicIni, string sDossier, string sFicFmt)
        {
            throw new NotImplementedException("issue 5: Traitement UM");
        }
    }
}
