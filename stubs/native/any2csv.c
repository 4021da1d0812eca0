/*
 * Stand-in for any2csv.dll, the conversion of a fixed-width file to a delimited one that
 * PmsiExporter (ExportFullReport, ExportSimpleReport) calls before loading the result into the
 * database: int any2csvcpt(NFichier, NSortie, PSortie, NFORMAT_TAB) and any2csv (same arguments,
 * declared but not called), Cdecl, ANSI strings. Both do the same here.
 *
 * NFichier is the fixed-width input file, NFORMAT_TAB the format file describing its fields: the
 * project's .fmt layout (a <format> root whose <champ libelle="..."> elements each hold a
 * <taille>, in record order; see CCtrlFmtFicSep in 003). Each input line is cut into those fields
 * (widths counted in characters: the files are UTF-8 under Mono), each field trimmed of its
 * blanks, and written with ';' between fields to the file NSortie in the folder PSortie, which
 * the caller then imports (AccesBD.ImporterFichier). Like the program's own
 * writers of files to import (Chargeensoins' schema.ini for siips.txt), a section [NSortie] is
 * written to PSortie/schema.ini describing it (ColNameHeader=False, Format=Delimited(;), one
 * colN=<libelle> Char Width <taille> per field); the file's other sections are kept.
 * Returns 0 on success, 1 if the input or the format file cannot be read or describes no field,
 * 2 if an output cannot be written (the caller only tests for 0).
 */
#include "chemin.h"

typedef struct {
    char *libelle;
    int taille;
} Champ;

static char *lit_tout(const char *chemin)
{
    FILE *e = fopen(chemin, "rb");
    if (e == NULL)
        return NULL;
    size_t lg = 0, cap = 65536, lu;
    char *texte = malloc(cap + 1);
    while ((lu = fread(texte + lg, 1, cap - lg, e)) > 0) {
        lg += lu;
        if (lg == cap)
            texte = realloc(texte, (cap *= 2) + 1);
    }
    fclose(e);
    texte[lg] = '\0';
    return texte;
}

/* Fields of the format file, in order; returns their number. */
static int lit_format(const char *texte, Champ **champs)
{
    int n = 0;
    *champs = NULL;
    const char *p = texte;
    while ((p = strstr(p, "<champ")) != NULL) {
        p += 6;
        if (!isspace((unsigned char)*p) && *p != '>' && *p != '/')
            continue;
        const char *fin_balise = strchr(p, '>');
        if (fin_balise == NULL)
            break;
        char *libelle = NULL;
        const char *a = strstr(p, "libelle");
        if (a != NULL && a < fin_balise) {
            a += 7;
            while (isspace((unsigned char)*a) || *a == '=')
                a++;
            char guillemet = *a++;
            const char *b = strchr(a, guillemet);
            if (b != NULL)
                libelle = strndup(a, b - a);
        }
        const char *suivant = strstr(fin_balise, "<champ");
        const char *t = strstr(fin_balise, "<taille>");
        if (t != NULL && (suivant == NULL || t < suivant)) {
            *champs = realloc(*champs, (n + 1) * sizeof(Champ));
            (*champs)[n].libelle = libelle ? libelle : strdup("");
            (*champs)[n].taille = atoi(t + 8);
            n++;
        } else {
            free(libelle);
        }
        p = fin_balise;
    }
    return n;
}

/* Writes the section describing the output into schema.ini, keeping the other sections. */
static int ecrit_schema(const char *dossier, const char *nom, const Champ *champs, int n)
{
    char *joint = malloc(strlen(dossier) + 12);
    sprintf(joint, "%s/schema.ini", dossier);
    char *chemin = chemin_local(joint);
    free(joint);
    char *ancien = lit_tout(chemin);
    FILE *s = fopen(chemin, "wb");
    free(chemin);
    if (s == NULL) {
        free(ancien);
        return -1;
    }
    if (ancien != NULL) {
        int garde = 1;
        for (char *l = ancien; *l;) {
            char *fin = strchr(l, '\n');
            size_t lg = fin ? (size_t)(fin - l + 1) : strlen(l);
            const char *d = l;
            while (d < l + lg && isspace((unsigned char)*d))
                d++;
            if (*d == '[')
                garde = !(strncasecmp(d + 1, nom, strlen(nom)) == 0 && d[1 + strlen(nom)] == ']');
            if (garde)
                fwrite(l, 1, lg, s);
            l += lg;
        }
        free(ancien);
    }
    fprintf(s, "[%s]\nColNameHeader=False\nFormat=Delimited(;)\nCharacterSet=ANSI\n", nom);
    for (int i = 0; i < n; i++) {
        const char *q = strchr(champs[i].libelle, ' ') ? "\"" : "";
        fprintf(s, "col%d=%s%s%s Char Width %d\n", i + 1, q, champs[i].libelle, q,
                champs[i].taille);
    }
    return fclose(s) == 0 ? 0 : -1;
}

static int convertit(const char *NFichier, const char *NSortie, const char *PSortie,
                     const char *NFORMAT_TAB)
{
    char *chemin_fmt = chemin_local(NFORMAT_TAB);
    char *format = lit_tout(chemin_fmt);
    free(chemin_fmt);
    if (format == NULL)
        return 1;
    Champ *champs;
    int n = lit_format(format, &champs);
    free(format);
    char *chemin_entree = chemin_local(NFichier);
    FILE *e = n > 0 ? fopen(chemin_entree, "rb") : NULL;
    free(chemin_entree);
    int rc = 1;
    if (e != NULL) {
        char *dossier = chemin_local(PSortie);
        size_t ld = strlen(dossier);
        if (ld > 1 && dossier[ld - 1] == '/')
            dossier[ld - 1] = '\0';
        char *sortie = malloc(strlen(dossier) + strlen(NSortie) + 2);
        sprintf(sortie, "%s/%s", dossier, NSortie);
        char *chemin_sortie = chemin_local(sortie);
        FILE *s = fopen(chemin_sortie, "wb");
        rc = 2;
        if (s != NULL) {
            char *ligne = NULL;
            size_t cap = 0;
            ssize_t lg;
            while ((lg = getline(&ligne, &cap, e)) > 0) {
                while (lg > 0 && (ligne[lg - 1] == '\n' || ligne[lg - 1] == '\r'))
                    ligne[--lg] = '\0';
                const char *f = ligne, *fin = ligne + lg;
                for (int i = 0; i < n; i++) {
                    const char *d = f;
                    for (int c = 0; c < champs[i].taille && f < fin; c++)
                        do
                            f++;
                        while (f < fin && ((unsigned char)*f & 0xC0) == 0x80);
                    const char *g = f;
                    while (d < g && *d == ' ')
                        d++;
                    while (g > d && g[-1] == ' ')
                        g--;
                    fprintf(s, "%s%.*s", i ? ";" : "", (int)(g - d), d);
                }
                fputc('\n', s);
            }
            free(ligne);
            if (fclose(s) == 0 && ecrit_schema(dossier, strrchr(chemin_sortie, '/') + 1, champs, n) == 0)
                rc = 0;
        }
        fclose(e);
        free(chemin_sortie);
        free(sortie);
        free(dossier);
    }
    for (int i = 0; i < n; i++)
        free(champs[i].libelle);
    free(champs);
    return rc;
}

int any2csvcpt(const char *NFichier, const char *NSortie, const char *PSortie,
               const char *NFORMAT_TAB)
{
    return convertit(NFichier, NSortie, PSortie, NFORMAT_TAB);
}

int any2csv(const char *NFichier, const char *NSortie, const char *PSortie,
            const char *NFORMAT_TAB)
{
    return convertit(NFichier, NSortie, PSortie, NFORMAT_TAB);
}
