/*
 * Stand-in for merge2b.dll, step 4 of the transmission (CEtape4.lance_etape4, called by
 * EtapTrait.RunStep4): int merge2b(drep, ficrsfatemp, ficrsfa), Cdecl, ANSI strings.
 *
 * Both files are names in the folder `drep` (given with its ending separator): the callers show
 * an RSFA work file read and the RSFA file written, not what is done to the records. This
 * stand-in writes ficrsfatemp to ficrsfa as it is. Returns 0 (the callers' success) or 1 if a
 * file cannot be read or written.
 */
#include "chemin.h"

int merge2b(const char *drep, const char *ficrsfatemp, const char *ficrsfa)
{
    return copie_dans(drep, ficrsfatemp, ficrsfa) == 0 ? 0 : 1;
}
