/*
 * Stand-in for leclc.dll, step 1 of the transmission (CEtape1.lance_etape1, called by
 * EtapTrait.AppFact): int leclc(drep, fichier, ficfacttemp, letter), Cdecl, ANSI strings.
 *
 * The callers show only the files: it reads the invoice file `fichier` (a full path, the result
 * file of the RSF control) and writes `ficfacttemp`, a name in the folder `drep` (given with its
 * ending separator), which step 2 (merge.dll) reads. What the real routine does to the records,
 * and what `letter` selects, they do not show: this stand-in copies the file as it is and does not
 * use `letter`. Returns 0 (the callers' success) or 1 if the file cannot be read or the output
 * cannot be written.
 */
#include "chemin.h"

int leclc(const char *drep, const char *fichier, const char *ficfacttemp, const char *letter)
{
    (void)letter;
    char *entree = chemin_local(fichier);
    char *sortie = chemin_dans(drep, ficfacttemp);
    int rc = copie_fichier(entree, sortie) == 0 ? 0 : 1;
    free(entree);
    free(sortie);
    return rc;
}
