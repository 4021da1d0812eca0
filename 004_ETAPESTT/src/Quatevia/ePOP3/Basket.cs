using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Quatevia.ePOP3
{
    /// <summary>
    /// Panier d'archives ePOP : les archives ajoutées, avec leurs descriptions, sont exportées
    /// dans un dossier ou transmises à la plateforme par ClientTransmitter.
    /// </summary>
    public class Basket
    {
        // Nom du panier, vide pour le panier par défaut ; il part avec le panier vers la plateforme.
        private string _nom;

        // Chemins complets des fichiers du panier, dans l'ordre d'ajout.
        private List<string> _fichiers = new List<string>();

        public Basket() : this(string.Empty)
        {
        }

        public Basket(string nom)
        {
            _nom = nom;
        }

        internal string Nom
        {
            get { return _nom; }
        }

        internal IList<string> Fichiers
        {
            get { return _fichiers; }
        }

        /// <summary>
        /// Ajoute au panier la description XML d'une archive ePOP (celle qu'écrit
        /// GestionArchivePop.ePOPArchive) et l'archive qu'elle nomme (élément fichier), rangée à
        /// côté d'elle.
        /// </summary>
        public void AddFile(string fichier)
        {
            string description = Path.GetFullPath(fichier);
            XmlDocument doc = new XmlDocument();
            doc.Load(description);
            _fichiers.Add(description);
            _fichiers.Add(Path.Combine(Path.GetDirectoryName(description), doc.DocumentElement["fichier"].InnerText));
        }

        /// <summary>
        /// Copie les fichiers du panier dans le dossier donné ; un fichier de même nom y est remplacé.
        /// </summary>
        public void Export(string dossier)
        {
            foreach (string fichier in _fichiers)
            {
                File.Copy(fichier, Path.Combine(dossier, Path.GetFileName(fichier)), true);
            }
        }
    }
}
