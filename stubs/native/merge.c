/*
 * Stand-in for merge.dll, step 2 of the transmission (CEtape2.lance_etape2, called by
 * EtapTrait.PrepareAndRunStep2): int merge(drep, ficrsaptemp, ficfacttemp, ficrsa, ficfact),
 * StdCall (the same as Cdecl on x86-64 and arm64 Linux), ANSI strings.
 *
 * The four files are names in the folder `drep` (given with its ending separator). The callers
 * show the inputs, the RSA work file that PrepareAndRunStep2 writes just before (a header line,
 * then the records) and the invoice work file of step 1 (leclc.dll), and the two outputs, the RSA
 * and invoice files; they do not show how records of the two are matched. This stand-in writes
 * each input to its output as it is: ficrsaptemp to ficrsa, ficfacttemp to ficfact. Returns 0
 * (processing goes on) or 1 if a file cannot be read or written (the caller's code 1 stops
 * processing with an error and no message box; 2 to 4 would also show one).
 */
#include "chemin.h"

int merge(const char *drep, const char *ficrsaptemp, const char *ficfacttemp,
          const char *ficrsa, const char *ficfact)
{
    if (copie_dans(drep, ficrsaptemp, ficrsa) != 0 || copie_dans(drep, ficfacttemp, ficfact) != 0)
        return 1;
    return 0;
}
