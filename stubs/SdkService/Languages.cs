// Stands in for the SDK server's localization store: two languages and the string ids the game reads.
using System.Collections.Generic;
using System.Linq;

namespace SdkService
{
    /// <summary>
    /// Languages 1 (English, the Languages enum's value) and 2 (Spanish), with the ids that the game asks
    /// Localization.Utils.GetString for (Modal_Support: 220-225 report types, 226-231 submit texts) and the ids
    /// that LocalizedText shows which the game's own English table (CritterEscape.LocalizedStrings) lacks.
    /// English is that table plus these.
    /// </summary>
    static class Languages
    {
        static readonly Dictionary<int, string[]> Texts = new Dictionary<int, string[]>
        {
            // id: English, Spanish
            { 67, new[] { "Perfect!", "¡Perfecto!" } },
            { 68, new[] { "Escaped!", "¡Escapaste!" } },
            { 69, new[] { "Great!", "¡Genial!" } },
            { 166, new[] { "Challenge", "Desafío" } },
            { 167, new[] { "Enemy", "Enemigo" } },
            { 168, new[] { "Powerup", "Potenciador" } },
            { 169, new[] { "Obstacle", "Obstáculo" } },
            { 170, new[] { "Test", "Prueba" } },
            { 220, new[] { "Bug: the game needs a restart", "Error: el juego necesita reiniciarse" } },
            { 221, new[] { "Game issue: wrong or missing language", "Problema: idioma incorrecto o ausente" } },
            { 222, new[] { "Game issue: other", "Problema: otro" } },
            { 223, new[] { "Question: a win or loss gave no points", "Pregunta: una partida no dio puntos" } },
            { 224, new[] { "Question: a win or loss gave the wrong points", "Pregunta: una partida dio puntos incorrectos" } },
            { 225, new[] { "Question: general usage", "Pregunta: uso general" } },
            { 226, new[] { "Sending your request...", "Enviando tu solicitud..." } },
            { 227, new[] { "Please wait a moment.", "Espera un momento." } },
            { 228, new[] { "Thank you!", "¡Gracias!" } },
            { 229, new[] { "Your request was received.", "Hemos recibido tu solicitud." } },
            { 230, new[] { "Sending failed.", "No se pudo enviar." } },
            { 231, new[] { "Please check your connection and try again.", "Revisa tu conexión e inténtalo de nuevo." } },
        };

        /// <summary>
        /// The List&lt;LanguageModel&gt; of Localization_Get_App_Languages.
        /// </summary>
        public static readonly object[] List =
        {
            new { Id = 1, Name = "English", LocalizedName = "English" },
            new { Id = 2, Name = "Spanish", LocalizedName = "Español" },
        };

        /// <summary>
        /// The LocalizedAppStringsModel of a language id, or null for one not held.
        /// </summary>
        public static object Strings(int languageId)
        {
            if (languageId != 1 && languageId != 2) return null;

            var texts = Texts.Select(t => new { Id = t.Key, String = t.Value[languageId - 1] });
            if (languageId == 1) texts = CritterEscape.LocalizedStrings[0].Select(t => new { Id = t.Key, String = t.Value }).Concat(texts);
            return new { Strings = texts.ToArray() };
        }
    }
}
