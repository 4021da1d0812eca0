using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace DosDevices
{
    //=================================================
    // Objet de cette classe : assurer l'interface avec 
    // l'objet externe de définition des lecteurs physiques
    // ET procéder aux diverses vérifications d'accessibilité
    // et d'existence des fichiers nécessaires pour le lecteur.
    //=================================================
    class DosDeviceHelper
    {
        //=================================================
        // Objet : Comparaison et paramétrage
        // Fonctions externes nécessaires à la classe, assurant :
        // la comparaison du lecteur souhaité avec les lecteurs physiques
        // l'affectation du lecteur physique demandé à la lettre demandée
        // connus du système.
        //=================================================
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, string lpTargetPath);

        /// <summary>
        /// Fills lpTargetPath with the current target of a device name and returns the number of
        /// characters written, or 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, uint ucchMax);

        //=================================================
        // Objet : Comparaison
        // Réceptionner en entrée
        // la demande de lecteur de l'utilisateur formatée DD:
        //=================================================
        internal static bool TryDefineDosDevice(string sUnLecteur, string sUnFile)
        {
            // 1024 characters is both the buffer capacity and the limit passed to the call. Both
            // numbers must stay equal.
            StringBuilder buffer = new StringBuilder(1024);
            // Récupérer la liste de tous les lecteurs contenus dans le pattern, 
            // le mode d'action n'a pas d'importance pour cette opération
            uint dw = QueryDosDevice(sUnLecteur, buffer, 1024);
            string sResQDD = buffer.ToString();

            // A target starting with \??\ means the letter already maps to a folder. It is left
            // unchanged and false is returned.
            if (sResQDD.StartsWith(@"\??\"))
            {
                // false also means "already mapped"; below, false means the define call failed.
                return false;
            }
            else
            {
                // Réaliser l'opération
                bool bRc = DefineDosDevice(0, sUnLecteur, sUnFile);

                // Détecter les exceptions
                Win32Exception oErrWin32 = new Win32Exception(Marshal.GetLastWin32Error());
                // The result of ToString is discarded; the define call's result is returned.
                oErrWin32.ToString();
                return bRc;
            }
        }

        //=================================================
        // Objet : Suppression de la définition
        // Réceptionner en entrée
        // le lecteur sur lequel l'action doit se dérouler formaté DD:
        // le chemin vers le lecteur physique concerné
        // Le résultat est indiqué 
        // en sortie du message de Win32Exception()
        //=================================================
        internal static string RemoveDosDevice(string sUnLecteur, string sUnFile)
        {
            // Réaliser l'opération
            bool bRc = DefineDosDevice(2, sUnLecteur, sUnFile);

            // Détecter les exceptions
            Win32Exception oErrWin32 = new Win32Exception(Marshal.GetLastWin32Error());
            // Flag 2 removes the definition. The text holds the Win32 message even on success.
            string sResDDD = oErrWin32.ToString();

            // Retour la partie message de la réponse/erreur de l'opération
            return (sResDDD.Substring(sResDDD.IndexOf(":") + 1));
        }

        //=================================================
        // Objet : Investigation
        // Obtenir le chemin physique du lecteur virtuel investigué.
        // Réceptionner en entrée
        // Le lecteur formaté DD:
        //=================================================
        internal static string GetDosDeviceTarget(string sUnLecteur)
        {
            // 512 characters is both the capacity and the limit passed to QueryDosDevice.
            StringBuilder buffer = new StringBuilder(512);   // chaine résultat

            string sRes = "";

            // Obtention du chemin physique.
            uint dw = QueryDosDevice(sUnLecteur, buffer, 512);

            // 0 means the query failed, for example for an unknown letter, and the result stays
            // "".
            if (dw != 0) // Si on a un résultat
            {
                // "\??\Z:\Dossier\" = format du résultat
                if (buffer.ToString().StartsWith(@"\??\"))
                {
                    // Removes the four-character \??\ prefix: "\??\C:\Data\" becomes "C:\Data\".
                    // Targets in another form, such as \Device\..., also return "".
                    sRes = buffer.ToString().Substring(4);
                }
            }
            // Résultat à ""si problème
            return sRes;
        }
    }
}
