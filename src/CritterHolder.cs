/*
 * Loads the game's critter data once at construction. Attack definitions from AllAttacks.xml go
 * into a static table keyed by attack name. Every other file in the Critters folder is read as one
 * critter template, appended after a null placeholder so that each template's Index equals its
 * list position. Then one image per template is loaded and keyed by its trimmed name.
 * GetCritterByZone filters the loaded templates by zone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class CritterHolder
    {
        public List<CCritterTemplate> CritterTemplates = new List<CCritterTemplate>();
        /// <summary>
        /// Static, so it is shared by every holder, and entries from an earlier construction
        /// remain; Add throws on an attack name that is already present.
        /// </summary>
        static public Dictionary<string, Attack> AttackTable = new Dictionary<string, Attack>();
        public Dictionary<string, Texture2D> CritterImages = new Dictionary<string, Texture2D>();
        static private Texture2D AttackTextureSheet;
        List<Attack> Attacks;

        //gets the attack sheet
        static public Texture2D GetAttackTextureSheet()
        {
            return AttackTextureSheet;
        }

        /// <summary>
        /// Contructor  that holds a list of cCritterTemplate, attacks and images
        /// </summary>
        public CritterHolder()
        {
            // A failure to read or parse AllAttacks.xml leaves Attacks null and the attack table
            // empty, and shows the error.
            try
            {
                #region attacks
                string fileName = Game1.fullPath + "/Critters/AllAttacks.xml";
                XmlSerializer deserializer = new XmlSerializer(typeof(List<Attack>));
                using Stream textReader = File.OpenRead(fileName);
                Attacks = (List<Attack>)deserializer.Deserialize(textReader);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
            }
            #endregion
            if (Attacks != null)
            {
                foreach (Attack atk in Attacks)
                {
                    AttackTable.Add(atk.AttackName, atk);
                }
            }

            #region ReadXmlfiles

            try
            {
                #region LoadCritters
                // Slot 0 stays null, so any loop over this list must skip it or check for null.
                CritterTemplates.Add(null); //offset to keep index right

                var fullPath = Game1.fullPath + ("/Critters");
                DirectoryInfo thisDir = new DirectoryInfo(fullPath);
                int count = 1;

                // GetFiles does not promise an order, so which Index a template gets follows the
                // directory listing.
                foreach (System.IO.FileInfo file in thisDir.GetFiles())
                {
                    if (file.Name != "AllAttacks.xml")
                    {
                        var currentFile = fullPath + "/" + file.Name;
                        using Stream textReader = File.OpenRead(currentFile);
                        XmlSerializer deserializer = new XmlSerializer(typeof(CCritterTemplate));
                        CCritterTemplate parsedCritterTemplate = (CCritterTemplate)deserializer.Deserialize(textReader);
                        // Drops the first four characters of the name, and a name shorter than
                        // four throws, which stops loading the remaining files.
                        parsedCritterTemplate.Name = parsedCritterTemplate.Name.Remove(0, 4);
                        parsedCritterTemplate.Index = count;
                        CritterTemplates.Add(parsedCritterTemplate);
                        count++;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The templates read so far stay; the error is shown.
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
            }
            #endregion

            AttackTextureSheet = Globe.gContentManager.Load<Texture2D>("scenery\\attackSheet");

            // Starts at 1 to skip the null placeholder; this loop is outside any try, so a missing
            // image or a duplicate name throws from the constructor.
            for (int i = 1; i < CritterTemplates.Count; i++)
            {
                var critterImage = CritterTemplates[i].File;
                // Cuts the last four characters off the file name, so "Bob.png" becomes the
                // content name "Bob".
                critterImage = critterImage.Remove(critterImage.Length - 4, 4);
                CritterImages.Add(CritterTemplates[i].Name, Globe.gContentManager.Load<Texture2D>("CritterMonImages\\" + critterImage));
            }
        }
        /// <summary>
        /// gets all critter templates by their zone
        /// </summary>
        /// <param name="iZone"></param>
        /// <returns>list of cCritter templates by zone</returns>
        public List<CCritterTemplate> GetCritterByZone(int iZone)
        {
            List<CCritterTemplate> CritterList1 = new List<CCritterTemplate>();
            foreach (CCritterTemplate Critter in this.CritterTemplates)
            {
                // Skips the null placeholder at index 0; the returned list is new and is empty
                // when no template matches.
                if (Critter != null)
                {
                    if (Critter.ZoneFound == iZone)
                    {
                        CritterList1.Add(Critter);
                    }
                }
            }
            return CritterList1;
        }
    }
}
