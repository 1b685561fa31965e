/*
 * Caches loaded audio by name in two tables, one for sound effects and one for songs. AddSound
 * fills the tables, and GetSound and GetSong read them, returning null for an unknown name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
    public class CSoundManager
    {
        private Dictionary<string, SoundEffect> m_SoundBase;
        private Dictionary<string, Song> m_SongBase;

        public CSoundManager()
        {
            m_SoundBase = new Dictionary<string, SoundEffect>();
            m_SongBase = new Dictionary<string, Song>();
        }
        /// <summary>
        /// Tries the asset as a SoundEffect first. Only a ContentLoadException or
        /// InvalidCastException sends it to the Song table under the same name. A name already in
        /// the sound table is ignored, so the first load wins. An error while loading it as a Song
        /// reaches the caller.
        /// </summary>
        public void AddSound(string sSoundName, string sSoundURL)
        {
            if (!m_SoundBase.ContainsKey(sSoundName))
            {
                try 
                {
                    SoundEffect dTempsound = Globe.gContentManager.Load<SoundEffect>(sSoundURL);
                    m_SoundBase.Add(sSoundName, dTempsound);
                }
                catch (Exception ex) when (ex is ContentLoadException || ex is InvalidCastException)
                {
                    if (!m_SongBase.ContainsKey(sSoundName))
                    {
                        Song sTempsong = Globe.gContentManager.Load<Song>(sSoundURL);
                        m_SongBase.Add(sSoundName, sTempsong);
                    }
                }
            }
        }
        public Song GetSong(string sSong)
        {
            if (m_SongBase.ContainsKey(sSong))
            {
                return m_SongBase[sSong];
            }
            return null;
        }
        public SoundEffect GetSound(string sSoundName)
        {
            if (m_SoundBase.ContainsKey(sSoundName))
            {
                return m_SoundBase[sSoundName];
            }
            return null;
        }
    }
}
