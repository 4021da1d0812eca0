using System;

namespace commun
{
    /// <summary>
    /// Erreur de l'application, avec le message à afficher à l'utilisateur.
    /// </summary>
    public class OException : Exception
    {
        public OException(string message) : base(message)
        {
        }

        public OException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
