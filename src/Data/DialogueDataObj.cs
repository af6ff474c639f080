/*
 * Dialogue stored as an asset. DialogueDataObj wraps a DialogueData, an ordered list of lines that
 * each name an actor, an expression, the text and an optional effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    public enum DialogueEffectType
    {
        None,
        NoMusic
    }

    [Serializable]
    public class DialogueLineData
    {
        public string actor;
        public string expression;
        public string text;
        public DialogueEffectType effect;
    }

    [Serializable]
    public class DialogueData
    {
        public List<DialogueLineData> lines = new List<DialogueLineData>();
    }

    public class DialogueDataObj : ScriptableObject
    {
        public DialogueData data = new DialogueData();
    }
}
