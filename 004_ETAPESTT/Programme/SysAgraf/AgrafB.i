AGRAF - fichier système de l'installation
