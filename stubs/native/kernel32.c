/*
 * Stand-in for the Windows kernel32 functions the program declares with [DllImport("kernel32")]
 * (built as libkernel32.so, which Mono loads for "kernel32" / "kernel32.dll"):
 *
 * - GetPrivateProfileString / WritePrivateProfileString, used by the program's IniFile class:
 *   real INI reading and writing with the Windows rules. Section and key names are matched
 *   ignoring case and surrounding blanks; a missing file, section or key gives the default (NULL
 *   default: ""); a value read is trimmed and loses one pair of enclosing quotes; at most size-1
 *   characters are copied and their number returned. A NULL key lists the section's keys, a NULL
 *   section the section names (each ended by '\0', the list by a second '\0'). Writing creates the
 *   file, the section (at the end of the file) and the key (after the last line of its section),
 *   or replaces the value in place; a NULL value deletes the key, a NULL key the whole section.
 *   Lines starting with ';' are comments. Strings arrive as UTF-8 (Mono's marshalling of
 *   CharSet.Ansi/Auto on Linux) and are written as they come; the file keeps its CRLF line ends if
 *   it has them, else gets LF.
 *
 * - QueryDosDevice / DefineDosDevice, used by DosDeviceHelper: a plain stand-in that maps no
 *   drive. Definitions are kept in memory for the life of the process, newest first per device
 *   name: DefineDosDevice(0, "Z:", path) defines Z: as "\??\" + path (flag 1, DDD_RAW_TARGET_PATH,
 *   stores the path as given), flag 2 (DDD_REMOVE_DEFINITION) removes the newest definition of the
 *   name whose target matches the given path (all of it with flag 4, its start without; the
 *   newest one for a NULL path). QueryDosDevice returns the definitions of a name, newest first,
 *   each ended by '\0' plus a final '\0', and the number of characters written; 0 with last error
 *   2 (not found) for a name never defined, 122 if the buffer is too small.
 */
#include "chemin.h"
#include <errno.h>
#include <stdint.h>

/* ---------------------------------------------------------------- INI files */

typedef struct {
    char **l;     /* lines, without their line end */
    int n, cap;
    int crlf;     /* the file ends its lines with CRLF */
} Lignes;

static void ajoute_ligne(Lignes *f, int pos, const char *texte, size_t lg)
{
    if (f->n == f->cap) {
        f->cap = f->cap ? f->cap * 2 : 16;
        f->l = realloc(f->l, f->cap * sizeof(char *));
    }
    memmove(f->l + pos + 1, f->l + pos, (f->n - pos) * sizeof(char *));
    f->l[pos] = strndup(texte, lg);
    f->n++;
}

static void supprime_lignes(Lignes *f, int de, int a)
{
    for (int i = de; i < a; i++)
        free(f->l[i]);
    memmove(f->l + de, f->l + a, (f->n - a) * sizeof(char *));
    f->n -= a - de;
}

static void libere(Lignes *f)
{
    for (int i = 0; i < f->n; i++)
        free(f->l[i]);
    free(f->l);
}

/* Reads the file into lines; a missing file gives no lines. Returns 0 if it could not be read. */
static int lit_fichier(const char *chemin, Lignes *f)
{
    memset(f, 0, sizeof *f);
    FILE *e = fopen(chemin, "rb");
    if (e == NULL)
        return errno == ENOENT;
    char *texte = NULL;
    size_t lg = 0, cap = 0, lu;
    char tampon[65536];
    while ((lu = fread(tampon, 1, sizeof tampon, e)) > 0) {
        if (lg + lu > cap) {
            cap = (lg + lu) * 2;
            texte = realloc(texte, cap);
        }
        memcpy(texte + lg, tampon, lu);
        lg += lu;
    }
    fclose(e);
    size_t debut = 0;
    for (size_t i = 0; i <= lg; i++) {
        if (i == lg || texte[i] == '\n') {
            if (i == lg && debut == lg)
                break;
            size_t fin = i;
            if (fin > debut && texte[fin - 1] == '\r') {
                fin--;
                f->crlf = 1;
            }
            ajoute_ligne(f, f->n, texte + debut, fin - debut);
            debut = i + 1;
        }
    }
    free(texte);
    return 1;
}

static int ecrit_fichier(const char *chemin, const Lignes *f)
{
    FILE *s = fopen(chemin, "wb");
    if (s == NULL)
        return 0;
    for (int i = 0; i < f->n; i++) {
        fputs(f->l[i], s);
        fputs(f->crlf ? "\r\n" : "\n", s);
    }
    return fclose(s) == 0;
}

/* Bounds of text without its blanks. */
static void rogne(const char **deb, const char **fin)
{
    while (*deb < *fin && isspace((unsigned char)**deb))
        (*deb)++;
    while (*fin > *deb && isspace((unsigned char)(*fin)[-1]))
        (*fin)--;
}

static const char *saute_bom(const Lignes *f, int i)
{
    const char *t = f->l[i];
    if (i == 0 && strncmp(t, "\xEF\xBB\xBF", 3) == 0)
        t += 3;
    return t;
}

/* If line i is a section header, its name's bounds. */
static int est_section(const Lignes *f, int i, const char **nom, const char **fin)
{
    const char *d = saute_bom(f, i), *e = d + strlen(d);
    rogne(&d, &e);
    if (d == e || *d != '[')
        return 0;
    d++;
    const char *crochet = memchr(d, ']', e - d);
    if (crochet)
        e = crochet;
    rogne(&d, &e);
    *nom = d;
    *fin = e;
    return 1;
}

/* If line i holds a key, the bounds of the key and of its value (valeur NULL: no '='). */
static int est_cle(const Lignes *f, int i, const char **cle, const char **cfin,
                   const char **valeur, const char **vfin)
{
    const char *d = saute_bom(f, i), *e = d + strlen(d);
    rogne(&d, &e);
    if (d == e || *d == ';' || *d == '[')
        return 0;
    const char *egal = memchr(d, '=', e - d);
    *cle = d;
    *cfin = egal ? egal : e;
    rogne(cle, cfin);
    *valeur = *vfin = NULL;
    if (egal) {
        *valeur = egal + 1;
        *vfin = e;
        rogne(valeur, vfin);
    }
    return 1;
}

/* Case-insensitive equality of [d,e) with the given name, whose surrounding blanks do not count. */
static int meme_nom(const char *d, const char *e, const char *nom)
{
    const char *nd = nom, *ne = nom + strlen(nom);
    rogne(&nd, &ne);
    return (e - d) == (ne - nd) && strncasecmp(d, nd, e - d) == 0;
}

/* Index of the header of the section, or -1; *fin gets the index of the line after the section. */
static int trouve_section(const Lignes *f, const char *section, int *fin)
{
    const char *d, *e;
    for (int i = 0; i < f->n; i++) {
        if (est_section(f, i, &d, &e) && meme_nom(d, e, section)) {
            int j = i + 1;
            while (j < f->n && !est_section(f, j, &d, &e))
                j++;
            *fin = j;
            return i;
        }
    }
    return -1;
}

static int trouve_cle(const Lignes *f, int de, int a, const char *cle,
                      const char **valeur, const char **vfin)
{
    const char *d, *e;
    for (int i = de; i < a; i++)
        if (est_cle(f, i, &d, &e, valeur, vfin) && meme_nom(d, e, cle))
            return i;
    return -1;
}

/* Copies [d,e) into the buffer, at most size-1 bytes, not cutting a UTF-8 character. */
static uint32_t copie_valeur(const char *d, const char *e, char *ret, uint32_t taille)
{
    if (taille == 0)
        return 0;
    size_t lg = e - d;
    if (lg > taille - 1) {
        lg = taille - 1;
        while (lg > 0 && ((unsigned char)d[lg] & 0xC0) == 0x80)
            lg--;
    }
    memcpy(ret, d, lg);
    ret[lg] = '\0';
    return (uint32_t)lg;
}

/* Adds one name to a '\0'-separated list; 0 once the buffer is full. */
static int ajoute_liste(char *ret, uint32_t taille, uint32_t *pos, const char *d, const char *e)
{
    size_t lg = e - d;
    if (*pos + lg + 2 > taille) {
        /* as Windows: the last name is cut and the list still ends with two '\0' */
        size_t reste = taille - *pos - 2;
        memcpy(ret + *pos, d, reste);
        *pos += reste;
        ret[*pos] = '\0';
        ret[*pos + 1] = '\0';
        return 0;
    }
    memcpy(ret + *pos, d, lg);
    *pos += lg;
    ret[(*pos)++] = '\0';
    ret[*pos] = '\0';
    return 1;
}

int GetPrivateProfileString(const char *section, const char *cle, const char *defaut,
                            char *ret, uint32_t taille, const char *fichier)
{
    if (ret == NULL || taille == 0)
        return 0;
    char *chemin = chemin_local(fichier);
    Lignes f;
    lit_fichier(chemin, &f);
    free(chemin);
    uint32_t lg = 0;
    const char *d, *e, *v, *ve;
    if (section == NULL || cle == NULL) {
        ret[0] = '\0';
        if (taille > 1)
            ret[1] = '\0';
        if (taille > 2) {
            int de = 0, a = f.n, ok = 1;
            if (section != NULL) {
                de = trouve_section(&f, section, &a) + 1;
                if (de == 0)
                    a = 0;
            }
            for (int i = de; i < a && ok; i++) {
                if (section == NULL ? est_section(&f, i, &d, &e) : est_cle(&f, i, &d, &e, &v, &ve))
                    ok = ajoute_liste(ret, taille, &lg, d, e);
            }
        }
    } else {
        int a, s = trouve_section(&f, section, &a), i = -1;
        if (s >= 0)
            i = trouve_cle(&f, s + 1, a, cle, &v, &ve);
        if (i >= 0 && v != NULL) {
            if (ve - v >= 2 && (*v == '"' || *v == '\'') && ve[-1] == *v)
                v++, ve--;
            lg = copie_valeur(v, ve, ret, taille);
        } else if (i >= 0) {
            lg = copie_valeur("", "", ret, taille);
        } else {
            d = defaut ? defaut : "";
            e = d + strlen(d);
            while (e > d && e[-1] == ' ')
                e--;
            lg = copie_valeur(d, e, ret, taille);
        }
    }
    libere(&f);
    return (int)lg;
}

long WritePrivateProfileString(const char *section, const char *cle, const char *valeur,
                               const char *fichier)
{
    if (section == NULL)
        return cle == NULL && valeur == NULL; /* all NULL: Windows flushes its cache */
    char *chemin = chemin_local(fichier);
    Lignes f;
    if (!lit_fichier(chemin, &f)) {
        free(chemin);
        return 0;
    }
    int a, s = trouve_section(&f, section, &a), change = 1;
    const char *v, *ve;
    if (cle == NULL) {
        if (s >= 0)
            supprime_lignes(&f, s, a);
        else
            change = 0;
    } else {
        int i = s >= 0 ? trouve_cle(&f, s + 1, a, cle, &v, &ve) : -1;
        if (valeur == NULL) {
            if (i >= 0)
                supprime_lignes(&f, i, i + 1);
            else
                change = 0;
        } else {
            const char *cd = cle, *ce = cle + strlen(cle);
            rogne(&cd, &ce);
            const char *kd = cd, *ke = ce;
            int pos;
            if (i >= 0) {
                /* the key keeps the spelling it has in the file */
                const char *vv, *vve;
                est_cle(&f, i, &kd, &ke, &vv, &vve);
                pos = i;
            } else if (s >= 0) {
                pos = a;
                while (pos > s + 1 && f.l[pos - 1][strspn(f.l[pos - 1], " \t")] == '\0')
                    pos--;
            } else {
                const char *sd = section, *se = section + strlen(section);
                rogne(&sd, &se);
                char *entete = malloc((se - sd) + 3);
                sprintf(entete, "[%.*s]", (int)(se - sd), sd);
                ajoute_ligne(&f, f.n, entete, strlen(entete));
                free(entete);
                pos = f.n;
            }
            char *ligne = malloc((ke - kd) + strlen(valeur) + 2);
            sprintf(ligne, "%.*s=%s", (int)(ke - kd), kd, valeur);
            if (i >= 0)
                supprime_lignes(&f, i, i + 1);
            ajoute_ligne(&f, pos, ligne, strlen(ligne));
            free(ligne);
        }
    }
    int ok = change ? ecrit_fichier(chemin, &f) : 1;
    libere(&f);
    free(chemin);
    return ok;
}

/* ---------------------------------------------------------------- DOS devices */

#define DDD_RAW_TARGET_PATH 1
#define DDD_REMOVE_DEFINITION 2
#define DDD_EXACT_MATCH_ON_REMOVE 4
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INSUFFICIENT_BUFFER 122

typedef struct {
    char *nom, *cible;
} Definition;

static Definition *definitions; /* oldest first */
static int nb_definitions;

int DefineDosDevice(uint32_t options, const char *nom, const char *cible)
{
    if (nom == NULL)
        return errno = ERROR_FILE_NOT_FOUND, 0;
    if (!(options & DDD_REMOVE_DEFINITION)) {
        if (cible == NULL)
            return errno = ERROR_FILE_NOT_FOUND, 0;
        definitions = realloc(definitions, (nb_definitions + 1) * sizeof(Definition));
        Definition *d = &definitions[nb_definitions++];
        d->nom = strdup(nom);
        d->cible = malloc(strlen(cible) + 5);
        sprintf(d->cible, "%s%s", (options & DDD_RAW_TARGET_PATH) ? "" : "\\??\\", cible);
        errno = 0;
        return 1;
    }
    for (int i = nb_definitions - 1; i >= 0; i--) {
        Definition *d = &definitions[i];
        if (strcasecmp(d->nom, nom) != 0)
            continue;
        const char *c = d->cible;
        if (cible != NULL && !(options & DDD_RAW_TARGET_PATH) && strncmp(c, "\\??\\", 4) == 0)
            c += 4;
        if (cible == NULL || ((options & DDD_EXACT_MATCH_ON_REMOVE)
                                  ? strcasecmp(c, cible) == 0
                                  : strncasecmp(c, cible, strlen(cible)) == 0)) {
            free(d->nom);
            free(d->cible);
            memmove(d, d + 1, (nb_definitions - i - 1) * sizeof(Definition));
            nb_definitions--;
            errno = 0;
            return 1;
        }
    }
    return errno = ERROR_FILE_NOT_FOUND, 0;
}

uint32_t QueryDosDevice(const char *nom, char *cible, uint32_t taille)
{
    uint32_t pos = 0;
    int trouve = 0;
    for (int i = nb_definitions - 1; i >= 0; i--) {
        Definition *d = &definitions[i];
        const char *texte = nom == NULL ? d->nom : d->cible;
        if (nom != NULL && strcasecmp(d->nom, nom) != 0)
            continue;
        if (nom == NULL) { /* a name defined twice is listed once */
            int deja = 0;
            for (int j = nb_definitions - 1; j > i; j--)
                deja |= strcasecmp(definitions[j].nom, d->nom) == 0;
            if (deja)
                continue;
        }
        trouve = 1;
        size_t lg = strlen(texte);
        if (pos + lg + 2 > taille)
            return errno = ERROR_INSUFFICIENT_BUFFER, 0;
        memcpy(cible + pos, texte, lg + 1);
        pos += lg + 1;
    }
    if (!trouve && nom != NULL)
        return errno = ERROR_FILE_NOT_FOUND, 0;
    if (pos + 1 > taille)
        return errno = ERROR_INSUFFICIENT_BUFFER, 0;
    cible[pos++] = '\0';
    errno = 0;
    return pos;
}
