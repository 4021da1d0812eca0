/*
 * Exposes two per-user string settings through one shared, synchronized instance. Each value is
 * read and written by key on the base class and is empty until assigned.
 */
namespace Quatevia.Commun.ParametrageRepertoire.Properties
{
    /// <summary>
    /// Répertoires de l'utilisateur (paramètres utilisateur).
    /// </summary>
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized;
        /// callers reach it through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The setting is user-scoped, so a change is kept per user once Save is called on Default.
        /// Until then both settings default to an empty string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RepertoireTravail
        {
            get { return ((string)(this["RepertoireTravail"])); }
            set { this["RepertoireTravail"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RepertoireSauvegarde
        {
            get { return ((string)(this["RepertoireSauvegarde"])); }
            set { this["RepertoireSauvegarde"] = value; }
        }
    }
}
