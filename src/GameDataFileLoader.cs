/*
 * Builds the static GameData collections from XML text. Init takes each text asset in turn and
 * hands its text to TryLoadData; on a Windows debug player it prefers a same-named .xml file from
 * the streaming assets folder. TryLoadData dispatches the document's root element by name to one
 * Init method per category. Those methods turn each child element into an object through the
 * shared parsers ParseStates, ParseRequirements, ParseCommands and ParseLevelsData, and add it
 * under its id. Files are processed in array order, so a later file that repeats an id meets an
 * existing entry, which depending on the category is skipped, reset, or reset and given new state
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


public class GameDataFileLoader : MonoBehaviour {

	/// <summary>
	/// Each asset's text is parsed as soon as it is read, so a malformed file throws out of Init
	/// and the files after it are not loaded.
	/// </summary>
	public static void Init(TextAsset[] files)
	{
        foreach (TextAsset file in files)
        {
            string xmlText = file.text;
            // Only a Windows player built as a debug build looks for an override. Its file name is
            // the asset name plus ".xml", resolved by GetPath, and when no such file exists the
            // embedded asset text is used.
            if (Application.platform == RuntimePlatform.WindowsPlayer && Debug.isDebugBuild)
            {
                try
                {
                    if (File.Exists(GetPath(file.name + ".xml")))
                    {
                        xmlText = File.ReadAllText(GetPath(file.name + ".xml"));
                    }
                }
                catch (Exception ex2)
                {
                    // A failure to read the override is logged as a warning and then rethrown, so
                    // it aborts the whole Init rather than falling back to the asset text.
                    Debug.LogWarning(ex2.ToString());
                    throw;
                }
            }

            TryLoadData(xmlText);
        }
	}

    /// <summary>
    /// Parses the whole text before any data is added, so a document that is not well-formed throws
    /// XmlException from LoadXml and adds nothing.
    /// </summary>
    static  void TryLoadData(string xmlText)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlText);

        // An XML document has a single root element, so each file feeds exactly one category.
        // Declarations, comments and root elements with unknown names fall through the switch
        // without effect.
        foreach (XmlNode node in xmlDoc.ChildNodes)
        {
            switch (node.Name)
            {
                case "PlayerStatesData":
                    InitPlayerStates(node);
                    break;

                case "ItemsData":
                    InitItems(node);
                    break;

                case "ActionsData":
                    InitActions(node);
                    break;

                case "ActivitiesData":
                    InitActivities(node);
                    break;

                case "JobsData":
                    InitJobs(node);
                    break;

                case "ObjectivesData":
                    InitObjectives(node);
                    break;

                case "EventsData":
                    InitEvents(node);
                    break;

                case "ImpactsData":
                    InitImpacts(node);
                    break;
            }
        }
    }

    static void InitPlayerStates(XmlNode node)
    {
        // States are read from the "states" child, and a missing child yields an empty list. A
        // state already in the list, as judged by List.Contains, is logged and not added again.
        List<State> states = ParseStates(node["states"]);
        foreach (var state in states)
        {
            if (!GameData.PlayerStates.Contains(state))
            {
                GameData.PlayerStates.Add(state);
            }
            else
            {
                Debug.Log(string.Format("GameDatabase: Player state {0} already exist", state.Name));
            }
        }
    }

    static void InitActions(XmlNode node)
    {
        XmlNodeList actions = node.SelectNodes("action");
        foreach (XmlNode actionNode in actions)
        {
            // Every action element needs an id attribute; without it the indexer returns null and
            // reading Value throws.
            string action_id = actionNode.Attributes["id"].Value;

            // define exist
            if (GameData.Actions.ContainsKey(action_id))
            {
                // A repeated id keeps the first definition: the new element is logged and skipped
                // entirely, commands and requirements included.
                Debug.Log(string.Format("GameDatabase: Action {0} already exist", action_id));
                continue;
            }

            // load category
            string category = (actionNode.Attributes["category"] != null) ? actionNode.Attributes["category"].Value : "";

            // create action
            GameAction action = new GameAction(action_id, category);

            // load commands
            List<Command> commands = ParseCommands(actionNode["commands"]);
            foreach (var command in commands)
            {
                action.AddCommand(command);
            }

            // load availability
            List<Requirement> requirements = ParseRequirements(actionNode["requirements"]);
            // Requirements come from the "requirements" child; a missing child adds none, leaving
            // the action with no requirements.
            foreach (var requirement in requirements)
            {
                action.AddRequirement(requirement);
            }

            // The action is registered only after its commands and requirements are attached.
            GameData.Actions.Add(action_id, action);
        }
    }

    static void InitItems(XmlNode node)
    {
        // Only direct children named item are read; other child elements of ItemsData are ignored.
        XmlNodeList items = node.SelectNodes("item");
        foreach (XmlNode itemNode in items)
        {
            bool exist = false;
            Item item = null;

            string item_id = itemNode.Attributes["id"].Value;
            // Optional attributes fall back to defaults: visible true, max_count -1, max_level 0
            // and an empty category. bool.Parse and int.Parse throw on text they cannot read, so
            // visible="yes" aborts the load.
            bool isVisible = (itemNode.Attributes["visible"] != null) ? bool.Parse(itemNode.Attributes["visible"].Value) : true;
            int maxCount = (itemNode.Attributes["max_count"] != null) ? int.Parse(itemNode.Attributes["max_count"].Value) : -1;
            int maxLevel = (itemNode.Attributes["max_level"] != null) ? int.Parse(itemNode.Attributes["max_level"].Value) : 0;
            string category = (itemNode.Attributes["category"] != null) ? itemNode.Attributes["category"].Value : "";

            // Define exist
            if (GameData.Items.ContainsKey(item_id))
            {
                // For an id already loaded, the existing Item is reused and InitBasicStates is
                // called on it. The states below are then added to it, but receive commands, daily
                // commands and levels stay from the first definition, as the !exist guard shows.
                // The attributes parsed above are not applied to it.
                item = GameData.Items[item_id] as Item;
                item.InitBasicStates();
                exist = true;
            }
            else
            {
                item = new Item(item_id, maxCount, maxLevel, isVisible, category);
            }

            // load states
            ParseStates(itemNode["states"], (s, visible) =>
            {
                // The callback passes each state straight to the item with that state's own
                // visible flag, which ParseStates sets to false when the attribute is absent; the
                // returned list is not needed here.
                item.AddState(s, true, visible);
            });


            // A new item gets its receive commands, daily commands and level data here, and is
            // registered last, after everything has been attached.
            if (!exist)
            {
                // load receive commands
                List<Command> recieveCommands = ParseCommands(itemNode["receive"]);
                foreach (var command in recieveCommands)
                {
                    item.AddReceiveCommand(command);
                }

                // load commands
                List<Command> commands = ParseCommands(itemNode["commands"]);
                foreach (var command in commands)
                {
                    item.AddDailyCommand(command);
                }

                // load all items levels data
                XmlNode levelsNode = itemNode["levels"];
                // A missing levels child leaves the item without level data.
                ParseLevelsData(levelsNode, item);

                GameData.Items.Add(item.ID, item);
            }
        }
    }

    static void InitActivities(XmlNode node)
    {
        XmlNodeList actions = node.SelectNodes("activity");
        foreach (XmlNode activityNode in actions)
        {
            bool exist = false;
            Activity activity = null;

            string activity_id = activityNode.Attributes["id"].Value;
            bool isVisible = (activityNode.Attributes["visible"] != null) ? bool.Parse(activityNode.Attributes["visible"].Value) : true;
            int maxLevel = (activityNode.Attributes["max_level"] != null) ? int.Parse(activityNode.Attributes["max_level"].Value) : 0;

            // define exist
            if (GameData.Activities.ContainsKey(activity_id))
            {
                // Same merge rule as items: an existing Activity gets InitBasicStates and the new
                // states, while its commands and levels stay from the first definition.
                activity = GameData.Activities[activity_id] as Activity;
                activity.InitBasicStates();
                exist = true;
            }
            else
            {
                activity = new Activity(activity_id, maxLevel, isVisible);
            }

            // load states
            ParseStates(activityNode["states"], (s, visible) =>
            {
                activity.AddState(s, true, visible);
            });

            if (!exist)
            {
                // load recieve commands
                List<Command> receiveCommands = ParseCommands(activityNode["receive"]);
                foreach (var command in receiveCommands)
                {
                    activity.AddReceiveCommand(command);
                }

                // load commands
                List<Command> commands = ParseCommands(activityNode["commands"]);
                foreach (var command in commands)
                {
                    activity.AddDailyCommand(command);
                }

                // load all activity levels data
                XmlNode levelsNode = activityNode["levels"];
                ParseLevelsData(levelsNode, activity);

                GameData.Activities.Add(activity.ID, activity);
            }
        }
    }

    static void InitJobs(XmlNode node)
    {
        XmlNodeList jobs = node.SelectNodes("job");
        foreach (XmlNode jobNode in jobs)
        {
            bool exist = false;
            Job job = null;

            string job_id = jobNode.Attributes["id"].Value;
            bool isVisible = (jobNode.Attributes["visible"] != null) ? bool.Parse(jobNode.Attributes["visible"].Value) : true;
            int maxLevel = (jobNode.Attributes["max_level"] != null) ? int.Parse(jobNode.Attributes["max_level"].Value) : 0;

            // define exist
            if (GameData.Jobs.ContainsKey(job_id))
            {
                job = GameData.Jobs[job_id] as Job;
                job.InitBasicStates();
                exist = true;
            }
            else
            {
                job = new Job(job_id, maxLevel, isVisible);
            }

            // load states
            List<State> states = ParseStates(jobNode["states"]);
            // Jobs read states through the returned list instead of a callback, so every job state
            // is added with visible false regardless of any visible attribute.
            foreach (var state in states)
            {
                job.AddState(state, true, false);
            }

            if (!exist)
            {
                // load receive commands
                List<Command> receiveCommands = ParseCommands(jobNode["receive"]);
                foreach (var command in receiveCommands)
                {
                    job.AddReceiveCommand(command);
                }
                
                // load commands
                List<Command> commands = ParseCommands(jobNode["commands"]);
                foreach (var command in commands)
                {
                    job.AddDailyCommand(command);
                }

                // load all job levels data
                XmlNode levelsNode = jobNode["levels"];
                ParseLevelsData(levelsNode, job);

                GameData.Jobs.Add(job.ID, job);
            }
        }
    }

    static void InitObjectives(XmlNode node)
    {
        XmlNodeList actions = node.SelectNodes("objective");
        foreach (XmlNode objectiveNode in actions)
        {
            string id = objectiveNode.Attributes["id"].Value;
            bool visible = (objectiveNode.Attributes["visible"] != null) ? bool.Parse(objectiveNode.Attributes["visible"].Value) : true;

            // Define exist
            if (GameData.Objectives.ContainsKey(id))
            {
                // A repeated objective id only gets InitBasicStates on the existing objective;
                // everything else in the new element, visible included, is ignored.
                GameData.Objectives[id].InitBasicStates();
                continue;
            }


            // Create objective
            Objective obj = new Objective(id, visible);

            // Load commands
            List<Command> commands = ParseCommands(objectiveNode["commands"]);
            foreach (var command in commands)
            {
                obj.AddCommand(command);
            }

            // Load availability
            List<Requirement> requirementsToAchieve = ParseRequirements(objectiveNode["achieve"]);
            // Two requirement sets are kept apart: "achieve" children go to
            // AddRequirementToAchieve and "open" children to AddRequirementToOpen, and either
            // child may be missing.
            foreach (var requirement in requirementsToAchieve)
            {
                obj.AddRequirementToAchieve(requirement);
            }

            List<Requirement> requirementsToOpen = ParseRequirements(objectiveNode["open"]);
            foreach (var requirement in requirementsToOpen)
            {
                obj.AddRequirementToOpen(requirement);
            }

            GameData.Objectives.Add(id, obj);
        }
    }

    static void InitEvents(XmlNode parentNode)
    {
        XmlNodeList events = parentNode.SelectNodes("event");

        foreach (XmlNode eventNode in events)
        {
            string id = eventNode.Attributes["id"].Value;

            // define exist
            if (GameData.Events.ContainsKey(id))
            {
                // For a repeated id, the existing event's happened counter is set back to zero
                // through InitBasicStates, and the rest of the element is skipped.
                GameData.Events[id].InitBasicStates();
                continue;
            }

            bool isVisible = (eventNode.Attributes["visible"] != null) ? bool.Parse(eventNode.Attributes["visible"].Value) : true;
            bool random = (eventNode.Attributes["random"] != null) ? bool.Parse(eventNode.Attributes["random"].Value) : false;
            bool great = (eventNode.Attributes["great"] != null) ? bool.Parse(eventNode.Attributes["great"].Value) : false;
            int maxCount = (eventNode.Attributes["max_count"] != null) ? int.Parse(eventNode.Attributes["max_count"].Value) : -1;
            // chance is parsed with "." as the decimal separator whatever the device culture, so
            // "0.25" reads as 0.25. Without the attribute it is 1, which makes the roll in
            // GameEvent.Do always pass. max_count -1 means no limit on how often the event
            // happens.
            float chance = (eventNode.Attributes["chance"] != null) ? float.Parse(eventNode.Attributes["chance"].Value, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "."}) : 1;

            // create GameEvent
            GameEvent e = new GameEvent(id, chance, maxCount, isVisible, great, random);

            // load commands
            List<Command> commands = ParseCommands(eventNode["commands"]);
            foreach (var command in commands)
            {
                e.AddCommand(command);
            }

            // load availability
            List<Requirement> requirements = ParseRequirements(eventNode["requirements"]);
            foreach (var requirement in requirements)
            {
                e.AddRequirement(requirement);
            }

            // load states
            List<State> states = ParseStates(eventNode["states"]);
            foreach (var state in states)
            {
                // Extra states are added with replace true, so a state named chance or max_count
                // overwrites the value the constructor took from the attributes.
                e.AddState(state, true);
            }

            //add GameEvent to collection
            GameData.Events.Add(id, e);
        }
    }

    static void InitImpacts(XmlNode parentNode)
    {
        XmlNodeList impacts = parentNode.SelectNodes("impact");

        foreach (XmlNode impactNode in impacts)
        {
            string id = impactNode.Attributes["id"].Value;

            // define exist
            if (GameData.Impacts.ContainsKey(id))
            {
                // A repeated impact id only resets the existing impact's states through
                // InitBasicStates; its type, duration and commands are not reread.
                GameData.Impacts[id].InitBasicStates();
                continue;
            }

            int duration = (impactNode.Attributes["duration"] != null) ? int.Parse(impactNode.Attributes["duration"].Value) : 0;
            string typeStr = (impactNode.Attributes["type"] != null) ? impactNode.Attributes["type"].Value : "none";
            // The type text is lowercased before Enum.Parse, so "Positive" matches positive. A
            // missing attribute gives none, and any text that names no ImpactType member makes
            // Enum.Parse throw.
            Impact.ImpactType type = (Impact.ImpactType)Enum.Parse(typeof(Impact.ImpactType), typeStr.ToLower());

            Impact impact = new Impact(id, type, duration);

            // load commands
            List<Command> commands = ParseCommands(impactNode["commands"]);
            foreach (var command in commands)
            {
                impact.AddCommand(command);
            }

            //add Impact to collection
            GameData.Impacts.Add(id, impact);
        }
    }

    /// <summary>
    /// Every child element is treated as a state; comment and text nodes are skipped.
    /// </summary>
    static List<State> ParseStates(XmlNode node, System.Action<State, bool> callback = null)
    {
        List<State> states = new List<State>();
        if (node == null)
        {
            return states;
        }

        // Each state element needs name and value attributes; a missing one makes the indexer
        // return null and reading Value throw.
        XmlNodeList stateNodeList = node.SelectNodes("*");
        foreach (XmlNode stateNode in stateNodeList)
        {
            XmlAttributeCollection attributes = stateNode.Attributes;

            string name = attributes["name"].Value;
            // The "." separator makes "1.5" read as 1.5 on any device culture.
            float value = float.Parse(attributes["value"].Value, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." });

            State state = new State(name, value, float.Parse(attributes["value"].Value, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." }));
            if (callback != null)
            {
                // visible is read only when a callback is given. Convert.ToBoolean accepts "true"
                // or "false" in any letter case and throws on other text; an absent attribute
                // gives false.
                bool visible = attributes["visible"] != null ? (Convert.ToBoolean(attributes["visible"].Value)) : false;
                callback(state, visible);
            }

            states.Add(state);
        }

        return states;
    }

    static List<Requirement> ParseRequirements(XmlNode node)
    {
        List<Requirement> requirements = new List<Requirement>();
        // A missing node, or one with no child nodes, yields an empty list, so callers can pass an
        // absent child element directly.
        if ((node == null) || (node.ChildNodes.Count == 0))
        {
            return requirements;
        }

        XmlNodeList requirementNodes = node.SelectNodes("*");
        foreach (XmlNode requirementNode in requirementNodes)
        {
            Requirement requirement = null;

            var expressionNode = requirementNode.Attributes["exp"];
            var leftNode = requirementNode.Attributes["left"];
            var rightNode = requirementNode.Attributes["right"];
            var operationNode = requirementNode.Attributes["operation"];
            var idNode = requirementNode.Attributes["id"];

            string exp = expressionNode != null ? expressionNode.Value : null;
            string statName = leftNode != null ? leftNode.Value : null; ;
            string statValue = rightNode != null ? rightNode.Value : null;
            string operation = operationNode != null ? operationNode.Value : null;
            string id = idNode != null ? idNode.Value : null;

            // The element's name picks the requirement type. Only the plain requirement element
            // reads exp, left and right; the entity kinds use id and operation, with operation
            // passed on unconverted.
            switch (requirementNode.Name)
            {
                case "requirement":
                    // An exp attribute takes precedence over the left/operation/right triple; for
                    // example, exp="money gequal 10" becomes "money >= 10" before the Requirement
                    // is built.
                    if (exp != null)
                    {
                        exp = ReplaceBoolSymbols(exp);
                        requirement = new Requirement(exp);

                    }
                    else
                    {
                        // Without exp, the operation word is converted the same way; for example,
                        // left="energy" operation="less" right="5" builds a requirement on energy
                        // with "<" and "5".
                        operation = ReplaceBoolSymbols(operation);
                        requirement = new Requirement(statName, operation, statValue);
                    }
                    break;

                case "item":
                    requirement = new ItemRequirement(id, operation);
                    break;

                case "activity":
                    requirement = new ActivityRequirement(id, operation);
                    break;

                case "job":
                    requirement = new JobRequirement(id, operation);
                    break;

                case "objective":
                    requirement = new ObjectiveRequirement(id, operation);
                    break;

                case "event":
                    requirement = new EventRequirement(id, operation);
                    break;
            }

            requirements.Add(requirement);
        }

        return requirements;
    }

    /// <summary>
    /// Replacement order matters: gequal, lequal and notequal become operators before plain equal
    /// is handled, since replacing equal first would turn "gequal" into "g==". For example,
    /// "notequal" gives "!=". Replace is case-sensitive, so "Equal" is left unchanged.
    /// </summary>
    static string ReplaceBoolSymbols(string s)
    {
        s = s.Replace("gequal", ">=");
        s = s.Replace("lequal", "<=");
        s = s.Replace("notequal", "!=");
        s = s.Replace("equal", "==");
        s = s.Replace("greater", ">");
        s = s.Replace("less", "<");

        return s;
    }

    static List<Command> ParseCommands(XmlNode node)
    {
        List<Command> commands = new List<Command>();
        if ((node == null) || (node.ChildNodes.Count == 0))
        {
            return commands;
        }

        XmlNodeList commandNodes = node.SelectNodes("*");
        foreach (XmlNode commandNode in commandNodes)
        {
            Command command = null;

            // Defaults: id and state are empty, type is "change", value is absent, undo is false,
            // and requirement and visible are true. type is lowercased, so "Set" matches "set".
            string id = (commandNode.Attributes["id"] != null) ? commandNode.Attributes["id"].Value : "";
            string type = (commandNode.Attributes["type"] != null) ? commandNode.Attributes["type"].Value.ToLower() : "change";
            string stateName = (commandNode.Attributes["state"] != null) ? commandNode.Attributes["state"].Value : "";
            // "%" marks a percent value: "10%" keeps the value "10" and sets isPercent, which
            // picks the Percent command types.
            string stateValue = (commandNode.Attributes["value"] != null) ? commandNode.Attributes["value"].Value.Trim(new char[] { '%' }) : null;
            // The value text goes through ReplaceBoolSymbols too, so a value holding an operator
            // word such as "gequal" reaches the command as ">=".
            if (stateValue != null) stateValue = ReplaceBoolSymbols(stateValue);
            
            bool isPercent = (commandNode.Attributes["value"] != null) && commandNode.Attributes["value"].Value.Contains("%")? true : false;
            bool undo = (commandNode.Attributes["undo"] != null) && bool.Parse(commandNode.Attributes["undo"].Value);
            // The requirement attribute is inverted into IgnoreRequirements below: absent or
            // "true" gives IgnoreRequirements false, and requirement="false" makes the command
            // ignore requirements.
            bool ignoreRequirement = (commandNode.Attributes["requirement"] == null) || bool.Parse(commandNode.Attributes["requirement"].Value);
            bool visible = (commandNode.Attributes["visible"] == null) || Convert.ToBoolean(commandNode.Attributes["visible"].Value);

            if (commandNode.Name == "player")
            {
                PlayerCommandType playerCommandType = PlayerCommandType.Change;
                // Only set and change are recognised for player commands; any other type keeps
                // Change. The multiply attribute, true by default, becomes the command's
                // calcEvents flag.
                switch (type)
                {
                    case "set": playerCommandType = isPercent ? PlayerCommandType.SetPercent : PlayerCommandType.Set; break;
                    case "change": playerCommandType = isPercent ? PlayerCommandType.ChangePercent : PlayerCommandType.Change; break;
                }

                bool calcEvents = (commandNode.Attributes["multiply"] == null) || System.Convert.ToBoolean(commandNode.Attributes["multiply"].Value);

                command = new PlayerCommand(playerCommandType, stateName, stateValue, calcEvents);
            }
            
            else if(commandNode.Name == "event")
            {
                // An event element always builds a Do command for the event id; type, state and
                // value are not used.
                command = new EventCommand(EventCommandType.Do, id);
            }
            else if(commandNode.Name == "impact")
            {
                // The impact command kind comes from type through Enum.Parse, so type must name an
                // ImpactCommandType member in lowercase; when type is absent, the default "change"
                // is parsed.
                command = new ImpactCommand((ImpactCommandType)Enum.Parse(typeof(ImpactCommandType), type.ToLower()), id);
            }
            else
            {
                EntityCommandType entityCommandType = EntityCommandType.Change;
                // Types other than the six listed fall back to Change, and percent matters only
                // for set and change; for example, type="add" value="5%" is still Add with value
                // "5".
                switch (type)
                {
                    case "set":
                        entityCommandType = (isPercent) ? EntityCommandType.SetPercent : EntityCommandType.Set;
                        break;

                    case "change":
                        entityCommandType = (isPercent) ? EntityCommandType.ChangePercent : EntityCommandType.Change;
                        break;

                    case "add":
                        entityCommandType = EntityCommandType.Add;
                        break;

                    case "remove":
                        entityCommandType = EntityCommandType.Remove;
                        break;

                    case "levelup":
                        entityCommandType = EntityCommandType.LevelUp;
                        break;

                    case "setlevel":
                        entityCommandType = EntityCommandType.SetLevel;
                        break;
                    
                }

                // The element name picks an item, activity or job command; all three receive the
                // same entity command type, id, state name and value.
                switch (commandNode.Name)
                {
                    case "item":
                        command = new ItemCommand(entityCommandType, id, stateName, stateValue);
                        break;

                    case "activity":
                        command = new ActivityCommand(entityCommandType, id, stateName, stateValue);
                        break;

                    case "job":
                        command = new JobCommand(entityCommandType, id, stateName, stateValue);
                        break;
                }
            }

            // These flags are set after construction, the same way for every command kind.
            command.IsVisible = visible;
            command.IgnoreRequirements = !ignoreRequirement;
            command.AllowUndo = undo;

            commands.Add(command);
        }

        return commands;
    }

    static void ParseLevelsData(XmlNode node, Entity e)
    {
        if (node == null)
        {
            return;
        }

        // Levels are added in document order through AddLevelData. Each level may carry receive,
        // daily and levelup command sets plus level-up requirements, and any of these may be
        // missing.
        XmlNodeList levelNodes = node.SelectNodes("level");
        if (levelNodes != null)
        {
            foreach (XmlNode levelNode in levelNodes)
            {
                Entity.LevelData data = new Entity.LevelData();

                string name = (levelNode.Attributes["name"] != null) ? levelNode.Attributes["name"].Value : "";
                // A missing experience attribute gives -1; given values use "." as the decimal
                // separator.
                float requireExperience = (levelNode.Attributes["experience"] != null) ? float.Parse(levelNode.Attributes["experience"].Value, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." }) : -1;

                data.name = name;
                data.requireExperience = requireExperience;

                // recieve commands
                List<Command> receiveCommands = ParseCommands(levelNode["receive"]);
                foreach (var command in receiveCommands)
                {
                    data.AddReceiveCommand(command);
                }

                // commands
                List<Command> commands = ParseCommands(levelNode["commands"]);
                foreach (var command in commands)
                {
                    data.AddDailyCommand(command);
                }

                // levelUp commands
                List<Command> levelUpCommands = ParseCommands(levelNode["levelup"]);
                foreach (var command in levelUpCommands)
                {
                    data.AddLevelUpCommand(command);
                }

                // requirements
                List<Requirement> requirements = ParseRequirements(levelNode["requirements"]);
                foreach (var requirement in requirements)
                {
                    data.AddLevelUpRequirement(requirement);
                }

                e.AddLevelData(data);
            }
        }
    }

    static string GetPath(string file)
    {
        string filePath;

        // On Android, streaming assets sit inside the package and are read through WWW rather than
        // File. The loop spins until the request is done; the bytes are then written to a file
        // named db in the persistent data folder, and that path is returned instead. Every call
        // writes the same db file.
        if (Application.platform == RuntimePlatform.Android)
        {
            WWW request = new WWW(Path.Combine(Application.streamingAssetsPath, file));
            do { } while (!request.isDone);

            var path = Application.persistentDataPath + "/db";

            File.WriteAllBytes(path, request.bytes);

            filePath = path;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS and the remaining platforms, the streaming assets path is combined with the
            // file name and used as is.
            filePath = Path.Combine(Application.streamingAssetsPath, file);
        }
        else
        {
            filePath = Path.Combine(Application.streamingAssetsPath, file);
        }

        return filePath;
    }

}
