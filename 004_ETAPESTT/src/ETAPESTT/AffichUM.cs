/*
 * Writes TstTERR.XML into the configured format directory and opens it in Word. The file gets an
 * XML declaration, a DOCTYPE line and, when the IMPORT_TMP check passes, the XML of the dataset
 * behind OTraitUM's grid records. Set OCnfCur and OTraitUM first, and call Initialise before
 * Affiche, which reads the path Initialise stores.
 */
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace ETAPESTT
{
    public class AffichUM
    {
        private configuration.OConfig _OCnfCur;
        private TraitUM _OTraitUM;
        private string sUmAff;
 
        public AffichUM()
        {

        }

        public configuration.OConfig OCnfCur
        {
            get { return _OCnfCur; }
            set { _OCnfCur = value; }
        }
        public TraitUM OTraitUM
        {
            get { return _OTraitUM; }
            set { _OTraitUM = value; }
        }

         public void Initialise()
         {
             sUmAff = OCnfCur.sDirFmt + "TstTERR.XML";
            EcritFicUmAff(sUmAff);
         }
         private void EcritFicUmAff(string sFic)
         {
             FileInfo UM = new FileInfo(sFic);
             int NbR = 0;

             // The false argument truncates any earlier file, so each call rewrites it from
             // scratch.
             StreamWriter UMobj = new StreamWriter(UM.FullName, false, System.Text.Encoding.Default);
             UMobj.WriteLine("<?xml version="+"\"1.0\" encoding=" + "\"iso-8859-1\"?>");
             UMobj.WriteLine("<!DOCTYPE document SYSTEM " + "\"AgrafOut2.dtd\">");

             // If the check fails, the file holds only the two header lines; NbR is not read
             // afterwards.
             if (OTraitUM.VerifTabValid("IMPORT_TMP", ref NbR))
             {
                 UMobj.Write(OTraitUM.RecupDtGridEnrgtFIC().DataSet.GetXml()); 
             }

             UMobj.Close();
         }
         public void Affiche()
         {
             FileInfo UMA = new FileInfo(sUmAff);
             // Word is started only when the file exists, and nothing is reported otherwise.
             if (UMA.Exists)
             {
                 Process.Start("WORD", "\"" + UMA.FullName + "\"");
             }
         }

    }
}
