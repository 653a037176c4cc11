/*
 * Loads character dialog from an XML resource and serves it by pair of characters.
 * LoadConversations builds two square tables indexed by AllyDescriptor.AType, one for plot and one
 * for banter. It fills both cells of each pair, so the order of a lookup does not matter.
 * ReadConversations turns each XML conversation into a list of lines. The getters read those
 * tables, so LoadConversations must run on the shared instance first, or they fail on a null
 * table.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;
using System;

public class ConversationManager{
    private static ConversationManager activeHandler;

    public ConversationProgression[][] plotConversations; //[AllyDescriptor.AType,AllyDescriptor.AType]
    private ConversationProgression[][] banterConversations;
    /// <summary>
    /// Creates the shared instance on the first call and returns that same one afterwards.
    /// </summary>
    public static ConversationManager getInstance() {
        if (activeHandler == null) {
            activeHandler = new ConversationManager();
        }
        return activeHandler;
    }
    /// <summary>
    /// One spoken line. header is the speaker's name key taken from the portrait, language_key is
    /// the text key, and bgType is the dialog background, None unless given.
    /// </summary>
    public struct ConversationLine{
        public string header;
        public string portrait_name;
        public string language_key;
        public DialogBox.ActiveBgType bgType;

        public ConversationLine(string _header, string _portrait_name, string _key, DialogBox.ActiveBgType dType = DialogBox.ActiveBgType.None) {
            header = _header;
            portrait_name = _portrait_name;
            language_key = _key;
            bgType = dType;
        }
    }

    public delegate void PostConvoCallback();
    public class Converastion{
        public List<ConversationLine> lines;
        public bool semiTransparent = true;
        public bool slowDown;
        public PostConvoCallback postCallback;
        
        /// <summary>
        /// A null contents array gives an empty line list that Add can fill later.
        /// </summary>
        public Converastion(ConversationLine[] contents, bool _slowDown = false, PostConvoCallback _postcallback = null, bool _semiTransparent = true) {
            lines = new List<ConversationLine>();
            if(contents != null)lines.AddRange(contents);
            semiTransparent = _semiTransparent;
            slowDown = _slowDown;
            postCallback = _postcallback;
        }

        public void Add( ConversationLine line ) {
            lines.Add(line);
        }
    }
    
    public class ConversationProgression{ //Fancy name for the list of conversations available for a character
        public List<Converastion> conversations;

        public ConversationProgression() {
            conversations = new List<Converastion>();
        }
    }


    /// <summary>
    /// Each conversation element becomes one Converastion whose lines come from its phrase elements
    /// in document order. The portrait attribute gives both portrait and header, and the element
    /// text gives the text key. A phrase without a portrait attribute throws
    /// NullReferenceException.
    /// </summary>
    public void ReadConversations(XElement conversationList, ref ConversationProgression progression) {
        foreach( XElement conversation in conversationList.Descendants("conversation") ) {
            
            Converastion converastion = new Converastion(null,false,null,true);
            foreach ( XElement contents in conversation.Descendants("phrase") ) {
                string portrait = contents.Attribute("portrait").Value;
                string key = contents.Value;
                converastion.Add(new ConversationLine(AllyDescriptor.getNameFromPortrait( portrait), portrait, key));
            }
            progression.conversations.Add(converastion);
        }
    }

    public void LoadConversations(string file) {
        // Both tables are rebuilt on every call, so loading again drops the conversations read
        // earlier.
        plotConversations = new ConversationProgression[(int) AllyDescriptor.AType.Amount][];
        banterConversations = new ConversationProgression[(int)AllyDescriptor.AType.Amount][];
        for (int i = 0; i < (int)AllyDescriptor.AType.Amount; i++) {
            plotConversations[i] = new ConversationProgression[(int)AllyDescriptor.AType.Amount];
            banterConversations[i] = new ConversationProgression[(int)AllyDescriptor.AType.Amount];
        }

        XDocument xmlDocument = XDocument.Parse(Resources.Load<TextAsset>("languages/" + file).text);
        Type enumType = typeof(AllyDescriptor.AType);

        if(xmlDocument != null) {
            XElement data = xmlDocument.Element("data");
            foreach (XElement conversationList in data.Descendants("conversations")) {
                // Attribute values must be exact AType names such as OWL_BRUTE, or Enum.Parse
                // throws.
                AllyDescriptor.AType charAlly1 = (AllyDescriptor.AType) Enum.Parse(enumType, conversationList.Attribute("ally1").Value);
                AllyDescriptor.AType charAlly2 = (AllyDescriptor.AType)Enum.Parse(enumType, conversationList.Attribute("ally2").Value);
                ConversationProgression progression = new ConversationProgression();
                ReadConversations(conversationList,ref progression);
                // Pairs under <banter> fill the banter table, the rest the plot table.
                ConversationProgression[][] table = conversationList.Parent.Name == "banter" ? banterConversations : plotConversations;
                // Storing into both cells makes the pair symmetric. A later element for the same
                // pair replaces the earlier one.
                table[(int) charAlly1][(int) charAlly2] = progression;
                table[(int)charAlly2][(int)charAlly1] = progression;
            }
        }
            
    }


    /// <summary>
    /// stage is a zero-based index into the pair's plot list. A stage at or past the count, or a
    /// pair with no plot, returns null. With three conversations, stage 2 returns the last one and
    /// stage 3 returns null.
    /// </summary>
    public Converastion getCharProgressionConversation(
        AllyDescriptor.AType a1, AllyDescriptor.AType a2, int stage) {
        if (plotConversations[(int)a1][(int)a2] != null && plotConversations[(int)a1][(int)a2].conversations.Count > stage) {
            return plotConversations[(int)a1][(int)a2].conversations[stage];
        } else return null;
    }

    public int getMaxConversationLevel(AllyDescriptor.AType a1, AllyDescriptor.AType a2) {
        if (plotConversations[(int)a1][(int)a2] != null) {
            return plotConversations[(int)a1][(int)a2].conversations.Count;
        }
        return 0;
    }

    /// <summary>
    /// Picks one banter conversation at random. The integer form of Random.Range excludes its upper
    /// bound, so the index runs from 0 to count minus one.
    /// </summary>
    public Converastion getCharacterBanter(AllyDescriptor.AType a1, AllyDescriptor.AType a2) {
        if (banterConversations[(int)a1][(int)a2] != null) {
            int conversationCount = banterConversations[(int)a1][(int)a2].conversations.Count;
            return banterConversations[(int)a1][(int)a2].conversations[UnityEngine.Random.Range(0, conversationCount)];
        }
        return null;
    }

    /// <summary>
    /// Sums the number of plot conversations across every partner in the character's row, not the
    /// number of lines.
    /// </summary>
    public int getCharacterTotalPhraseAmount(AllyDescriptor.AType character) {
        int ret = 0;
        for(int i = 0; i < plotConversations[(int)character].Length; i++) {
            if (plotConversations[(int)character][i] != null) {
                if (plotConversations[(int)character][i].conversations != null) {
                    ret += plotConversations[(int)character][i].conversations.Count;
                }
            }
        }
        return ret;
    }
}
