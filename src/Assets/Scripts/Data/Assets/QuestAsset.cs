/*
 * Asset pairing a level number with the Quest entries authored for it.
 */
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    public class QuestAsset : ScriptableObject
    {
        public int Level;
        public Quest[] Quests;
    }
}
