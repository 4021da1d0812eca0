/*
 * Shared by the native stand-ins of this folder (included by them, not built on its own).
 *
 * The program passes Windows paths to its native DLLs ("C:\Dossier\Fichier.txt", names whose case
 * may differ from the file on disk). MONO_IOMAP does not apply inside native code, so these helpers
 * do here what it does for the managed code: '\' becomes '/', a leading drive letter "X:" is
 * dropped, and each part of the path that does not exist as written is matched, ignoring case,
 * against the entries of its folder.
 */
#ifndef CHEMIN_H
#define CHEMIN_H

#include <ctype.h>
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

/* Path on this machine for a path as the program passes it (malloc'd, NULL if chemin is NULL). */
static inline char *chemin_local(const char *chemin)
{
    if (chemin == NULL)
        return NULL;
    if (isalpha((unsigned char)chemin[0]) && chemin[1] == ':')
        chemin += 2;
    size_t n = strlen(chemin);
    char *brut = malloc(n + 1);
    char *res = malloc(n + 2);
    for (size_t i = 0; i <= n; i++)
        brut[i] = chemin[i] == '\\' ? '/' : chemin[i];
    res[0] = '\0';
    size_t lg = 0;
    if (brut[0] == '/')
        res[lg++] = '/', res[lg] = '\0';
    int cherche = 1; /* once a part is missing, the parts below it are kept as written */
    char *p = brut;
    while (*p) {
        while (*p == '/')
            p++;
        if (!*p)
            break;
        char *fin = strchr(p, '/');
        size_t lp = fin ? (size_t)(fin - p) : strlen(p);
        if (lg > 0 && res[lg - 1] != '/')
            res[lg++] = '/';
        memcpy(res + lg, p, lp);
        res[lg + lp] = '\0';
        struct stat st;
        if (cherche && lstat(res, &st) != 0) {
            cherche = 0;
            char *dossier = lg == 0 ? "." : strndup(res, lg);
            DIR *d = opendir(dossier);
            if (d) {
                struct dirent *e;
                while ((e = readdir(d)) != NULL) {
                    if (strlen(e->d_name) == lp && strncasecmp(e->d_name, p, lp) == 0) {
                        memcpy(res + lg, e->d_name, lp);
                        cherche = 1;
                        break;
                    }
                }
                closedir(d);
            }
            if (lg != 0)
                free(dossier);
        }
        lg += lp;
        p += lp;
    }
    free(brut);
    return res;
}

/* A file given as a folder that ends with its separator (drep) followed by a name, as the
   program's callers join them; a name with its own drive letter stands alone. */
static inline char *chemin_dans(const char *drep, const char *nom)
{
    if (drep == NULL || (isalpha((unsigned char)nom[0]) && nom[1] == ':'))
        return chemin_local(nom);
    char *joint = malloc(strlen(drep) + strlen(nom) + 1);
    strcpy(joint, drep);
    strcat(joint, nom);
    char *res = chemin_local(joint);
    free(joint);
    return res;
}

/* Copies the file src onto dst (both local paths); 0 on success, -1 if one cannot be opened. */
static inline int copie_fichier(const char *src, const char *dst)
{
    FILE *e = fopen(src, "rb");
    if (e == NULL)
        return -1;
    FILE *s = fopen(dst, "wb");
    if (s == NULL) {
        fclose(e);
        return -1;
    }
    char tampon[65536];
    size_t lu;
    while ((lu = fread(tampon, 1, sizeof tampon, e)) > 0)
        fwrite(tampon, 1, lu, s);
    fclose(e);
    return fclose(s) == 0 ? 0 : -1;
}

/* Copies the file named de onto the file named vers, both in the folder drep (chemin_dans);
   0 on success, -1 if one cannot be opened. */
static inline int copie_dans(const char *drep, const char *de, const char *vers)
{
    char *entree = chemin_dans(drep, de);
    char *sortie = chemin_dans(drep, vers);
    int rc = copie_fichier(entree, sortie);
    free(entree);
    free(sortie);
    return rc;
}

#endif
