using System;
using System.Collections.Generic;
using System.IO;

namespace Quatevia.ePOP3
{
    /// <summary>
    /// Panier de fichiers ePOP : les archives ajoutées sont exportées dans un dossier ou
    /// transmises à la plateforme par ClientTransmitter.
    /// </summary>
    public class Basket
    {
        // Nom du panier, vide pour le panier par défaut.
        private string _nom;

        // Chemins complets des fichiers du panier, dans l'ordre d'ajout.
        private List<string> _fichiers = new List<string>();

        public Basket() : this(string.Empty)
        {
        }

        public Basket(string nom)
        {
            _nom = nom ?? string.Empty;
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
        /// Ajoute un fichier au panier.
        /// </summary>
        public void AddFile(string fichier)
        {
            _fichiers.Add(Path.GetFullPath(fichier));
        }

        /// <summary>
        /// Copie les fichiers du panier dans le dossier donné (dans son sous-dossier au nom du
        /// panier quand le panier est nommé). Un fichier de même nom y est remplacé.
        /// </summary>
        public void Export(string dossier)
        {
            string cible = Path.Combine(dossier, _nom);
            Directory.CreateDirectory(cible);
            foreach (string fichier in _fichiers)
            {
                File.Copy(fichier, Path.Combine(cible, Path.GetFileName(fichier)), true);
            }
        }
    }
}
