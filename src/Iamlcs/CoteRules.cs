using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Iamlcs
{
    /// <summary>Règles des cotes des fiches d'archives (sdDptCote), sans accès à la base.</summary>
    public static class CoteRules
    {
        /// <summary>
        /// La cote proposée après la cote source : son nombre final augmenté de 1 (au moins autant de chiffres),
        /// en sautant les cotes prises ("AML 123/4" -> "AML 123/5") ; sans nombre final, on ajoute "1".
        /// </summary>
        public static string NextFreeCote(string sourceCote, IEnumerable<string> takenCotes)
        {
            HashSet<string> taken = new HashSet<string>(takenCotes.Select(c => c.Trim()), StringComparer.OrdinalIgnoreCase);
            Match match = Regex.Match(sourceCote.Trim(), @"^(.*?)(\d*)$");
            string prefix = match.Groups[1].Value;
            string digits = match.Groups[2].Value;
            long number = digits.Length > 0 ? long.Parse(digits) : 0;
            string cote;
            do
            {
                number++;
                cote = prefix + number.ToString().PadLeft(digits.Length, '0');
            }
            while (taken.Contains(cote));
            return cote;
        }

        /// <summary>
        /// Le texte qui refuse la cote (vide ou déjà prise), null si elle est libre ; mustExist : la cote d'une fiche
        /// existante, refusée (vide ou qu'aucune fiche ne porte) sinon.
        /// </summary>
        public static string CheckCote(string cote, IEnumerable<string> takenCotes, bool mustExist = false)
        {
            if (cote == null || cote.Trim().Length == 0)
            {
                return "Veuillez saisir une cote.";
            }
            bool taken = takenCotes.Any(c => string.Equals(c.Trim(), cote.Trim(), StringComparison.OrdinalIgnoreCase));
            if (taken && !mustExist)
            {
                return "La cote « " + cote.Trim() + " » est déjà attribuée.";
            }
            if (!taken && mustExist)
            {
                return "Aucune fiche ne porte la cote « " + cote.Trim() + " ».";
            }
            return null;
        }

        /// <summary>
        /// Le parent ISAD(G) proposé : parmi les candidats (colonnes id, cote), celui dont la cote est le plus long
        /// début de la nouvelle cote, suivi d'un séparateur ("AML 123" pour "AML 123/5", pas "AML 12") ; null sinon.
        /// </summary>
        public static DataRow DefaultParent(string cote, DataTable candidates)
        {
            cote = cote.Trim();
            return candidates.AsEnumerable()
                .Where(row =>
                {
                    string parent = row["cote"].ToString().Trim();
                    return parent.Length > 0 && parent.Length < cote.Length && !char.IsLetterOrDigit(cote[parent.Length])
                        && cote.StartsWith(parent, StringComparison.OrdinalIgnoreCase);
                })
                .OrderByDescending(row => row["cote"].ToString().Trim().Length)
                .FirstOrDefault();
        }
    }
}
