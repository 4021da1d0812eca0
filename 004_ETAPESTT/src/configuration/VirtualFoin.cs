using DosDevices;

namespace configuration
{
    /// <summary>
    /// Disque virtuel du traitement: la lettre de lecteur du programme montée sur le répertoire de
    /// travail de l'utilisateur.
    /// </summary>
    public class VirtualFoin
    {
        private readonly string sLecteur = AGRAF.Properties.Resources._179;

        public void MountDiskFoin()
        {
            DosDeviceHelper.TryDefineDosDevice(sLecteur, Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail);
        }

        public void UnMountDiskFoin()
        {
            DosDeviceHelper.RemoveDosDevice(sLecteur, DosDeviceHelper.GetDosDeviceTarget(sLecteur));
        }
    }
}
