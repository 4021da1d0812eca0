/*
 * Stand-in for the native sort trific.dll that CTrier.LanceTri (007_AGRAF/src/CTrier.cs) calls;
 * under Mono [DllImport("trific.dll")] loads this library as libtrific.so. It does the real sort
 * described by the parameter file that ControlRSF.CreerSSP writes:
 *   INPUTFILE(<file>)
 *   OUTPUTFILE(<file>)
 *   FILETYPE(DELIMITED,"0x00" ,"0x0D,0x0A")   field separator, record separator (bytes)
 *   KEY(String,ASC,0,0,10)                    type, order, start, -, length
 * The key is the bytes [start, start+length) of each record (the 10-digit line number that
 * ControlRSF puts in front of each line), compared as text; records of equal key keep their order.
 * The field separator 0x00 never occurs in the text records, so a record is one field and the 4th
 * KEY value (0 there) is not used. A record ends with the record separator or with its last byte
 * alone (files written under Mono end their lines with LF only); records are written back each
 * followed by the whole separator. Backslashes in paths become '/'.
 * Returns 0, or 1 (parameter file), 2 (input), 3 (output); *dNbLigTT = records read,
 * *dNbLigFilt = records written (nothing is filtered out).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { const char *debut; size_t taille; size_t rang; } Enreg;

static size_t cle_debut, cle_taille;
static int cle_sens = 1;

static void chemin_unix(char *s)
{
    for (; *s; s++)
        if (*s == '\\') *s = '/';
}

static char *lire_fichier(const char *nom, size_t *taille)
{
    FILE *f = fopen(nom, "rb");
    char *buf;
    long n;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc((size_t)n + 1);
    if (buf && fread(buf, 1, (size_t)n, f) != (size_t)n) { free(buf); buf = NULL; }
    fclose(f);
    if (!buf) return NULL;
    buf[n] = '\0';
    *taille = (size_t)n;
    /* Under Mono, StreamWriter with Encoding.Default starts the file with a UTF-8 byte order
       mark; it is not data (no record, no key) and is left out. */
    if (n >= 3 && memcmp(buf, "\xEF\xBB\xBF", 3) == 0)
        memmove(buf, buf + 3, (*taille -= 3) + 1);
    return buf;
}

/* Copies the text between "MOT(" and the last ')' of the line into val. */
static int valeur(const char *ligne, const char *mot, char *val, size_t max)
{
    size_t lm = strlen(mot);
    const char *fin = strrchr(ligne, ')');
    if (strncmp(ligne, mot, lm) != 0 || ligne[lm] != '(' || !fin || (size_t)(fin - ligne) - lm - 1 >= max)
        return 0;
    memcpy(val, ligne + lm + 1, (size_t)(fin - ligne) - lm - 1);
    val[fin - ligne - lm - 1] = '\0';
    return 1;
}

static int comparer(const void *a, const void *b)
{
    const Enreg *x = a, *y = b;
    size_t lx = x->taille > cle_debut ? x->taille - cle_debut : 0;
    size_t ly = y->taille > cle_debut ? y->taille - cle_debut : 0;
    int r;
    if (lx > cle_taille) lx = cle_taille;
    if (ly > cle_taille) ly = cle_taille;
    r = memcmp(x->debut + (lx ? cle_debut : 0), y->debut + (ly ? cle_debut : 0), lx < ly ? lx : ly);
    if (r == 0) r = (lx > ly) - (lx < ly);
    if (r != 0) return r * cle_sens;
    return (x->rang > y->rang) - (x->rang < y->rang);
}

int trific(const char *sNomFicSSP, unsigned long long *dNbLigTT, unsigned long long *dNbLigFilt)
{
    char nomssp[4096], entree[4096] = "", sortie[4096] = "", val[4096], sens[16] = "ASC";
    unsigned char sep[16] = { '\r', '\n' };
    size_t lsep = 2, taille, n = 0, max = 1024, i;
    char *ssp, *ligne, *texte, *p, *fin;
    Enreg *enr;
    FILE *f;

    *dNbLigTT = *dNbLigFilt = 0;
    snprintf(nomssp, sizeof nomssp, "%s", sNomFicSSP);
    chemin_unix(nomssp);
    if (!(ssp = lire_fichier(nomssp, &taille))) return 1;
    for (ligne = strtok(ssp, "\r\n"); ligne; ligne = strtok(NULL, "\r\n")) {
        unsigned long deb, inutile, lg;
        char type[16];
        if (valeur(ligne, "INPUTFILE", entree, sizeof entree)) continue;
        if (valeur(ligne, "OUTPUTFILE", sortie, sizeof sortie)) continue;
        if (valeur(ligne, "FILETYPE", val, sizeof val)) {
            /* the third quoted value lists the record separator bytes: "0x0D,0x0A" */
            char *q = val;
            for (i = 0; q && i < 5; i++) q = strchr(q + (i > 0), '"');
            if (q) {
                for (lsep = 0, p = q + 1; *p && *p != '"' && lsep < sizeof sep; p = fin + (*fin == ',')) {
                    sep[lsep++] = (unsigned char)strtoul(p, &fin, 16);
                    if (fin == p) return 1;
                }
            }
            continue;
        }
        if (sscanf(ligne, "KEY(%15[^,],%15[^,],%lu,%lu,%lu)", type, sens, &deb, &inutile, &lg) == 5) {
            cle_debut = deb;
            cle_taille = lg;
        }
    }
    free(ssp);
    cle_sens = strcmp(sens, "DESC") == 0 ? -1 : 1;
    if (!*entree || !*sortie || lsep == 0) return 1;
    chemin_unix(entree);
    chemin_unix(sortie);

    if (!(texte = lire_fichier(entree, &taille))) return 2;
    enr = malloc(max * sizeof *enr);
    for (p = texte; enr && p < texte + taille; n++) {
        char *d = memchr(p, sep[lsep - 1], (size_t)(texte + taille - p));
        size_t l = d ? (size_t)(d - p) : (size_t)(texte + taille - p);
        if (n == max) enr = realloc(enr, (max *= 2) * sizeof *enr);
        if (!enr) break;
        enr[n].debut = p;
        enr[n].rang = n;
        enr[n].taille = l >= lsep - 1 && memcmp(p + l - (lsep - 1), sep, lsep - 1) == 0 ? l - (lsep - 1) : l;
        p += l + (d != NULL);
    }
    if (!enr) { free(texte); return 2; }
    *dNbLigTT = n;
    qsort(enr, n, sizeof *enr, comparer);

    if (!(f = fopen(sortie, "wb"))) { free(enr); free(texte); return 3; }
    for (i = 0; i < n; i++) {
        fwrite(enr[i].debut, 1, enr[i].taille, f);
        fwrite(sep, 1, lsep, f);
    }
    *dNbLigFilt = n;
    i = fclose(f) != 0;
    free(enr);
    free(texte);
    return i ? 3 : 0;
}
