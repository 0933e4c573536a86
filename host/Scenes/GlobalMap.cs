/*
 * Describes the world map scene as one JSON tree and hands it to Engine.Build, which returns the
 * scene's root object. The JSON is assembled once, when the class is first used, from small
 * helpers that each return a text fragment: Island for an island node, Button, Text and Rect for
 * UI nodes, and the Stretch, Pip and NotTouched constants. Fragments are pasted in as they are, so
 * each helper's commas and braces must leave the joined text valid JSON. Links between nodes are
 * "ref" paths starting below the root (such as "Canvas/StartTrip/Panel/Close") or "asset" paths,
 * so renaming or moving a node means updating every path that names it.
 */
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The world map scene "globalMap_1": the map camera, the map canvas (the map's UI, the energy manager, bar and
    /// refill popup, the island button, the start-trip panel, the raft's timer, the destination, the death indicator,
    /// the aim-on-player button, the pointers and the offers), the raft, one island object per island of Export.json
    /// with its icon (and the event island's timer), the travel and region managers, and the events.
    /// </summary>
    public sealed class GlobalMap
    {
        /// <summary>
        /// Builds one island's JSON. name names the node and also forms the model's path
        /// "Islands/{name}/Model", so the node must sit under the root's "Islands" child. region is
        /// written into _region, and in this scene it matches an AreaName of the AreaManager entry;
        /// icon names a node under Canvas/Templates. components is pasted after the island
        /// component and extra after the Model child, so both must begin with a comma; model goes
        /// inside Model's children and must not. For example, Island("Forest", "region1_forest",
        /// "FirstRegion", "IslandIcon", 50, 40) gives an active-model AreaIsland at [50, 0, 40].
        /// </summary>
        private static string Island(string name, string key, string region, string icon, int x, int z, string extra = "",
            string type = "AreaIsland", string components = "", bool shown = true, string model = "")
        {
            // In a $$ raw string, {{...}} interpolates and a single brace is plain text, so the
            // JSON's own braces need no escaping; the indentation up to the closing quotes is
            // removed from every line.
            return $$"""
                { "name": "{{name}}", "tag": "Island", "position": [{{x}}, 0, {{z}}], "components": [
                  { "type": "UnityEngine.BoxCollider" },
                  { "type": "{{type}}", "fields": { "nameKey": "{{key}}", "_region": "{{region}}",
                    "_onIslandIcon": { "ref": "Canvas/Templates/{{icon}}" }, "_islandModel": { "ref": "Islands/{{name}}/Model" } } }{{components}} ],
                  "children": [ { "name": "Model", "active": {{(shown ? "true" : "false")}},
                    "components": [ { "type": "UnityEngine.MeshRenderer" } ], "children": [ {{model}} ] }{{extra}} ] }
                """;
        }

        /// <summary>
        /// fields is pasted straight after the type string inside the component object, so it must
        /// be empty or start with a comma, as NotTouched does; an empty value gives a text with no
        /// fields set.
        /// </summary>
        private static string Text(string name, string fields = "")
        {
            return $$"""{ "name": "{{name}}", "rect": true, "components": [ { "type": "TMPro.TextMeshProUGUI"{{fields}} } ] }""";
        }

        /// <summary>A button; rect is its RectTransform entry, or empty for the default one.</summary>
        private static string Button(string name, string children = "", string rect = "")
        {
            // With an empty rect the components are just Image and Button; otherwise the given
            // entry comes first, followed by a comma. children is pasted into the children array,
            // so the caller must join several children with commas, as the island button does with
            // its Energy and Enter texts.
            return $$"""
                { "name": "{{name}}", "rect": true, "components": [ {{(rect == "" ? "" : rect + ",")}} { "type": "UnityEngine.UI.Image" },
                  { "type": "UnityEngine.UI.Button" } ], "children": [ {{children}} ] }
                """;
        }

        /// <summary>A RectTransform entry at a place from its parent's centre, and one that stretches over the parent.</summary>
        private static string Rect(int x, int y, int width, int height)
        {
            // For example, Rect(440, 300, 100, 100) gives the start-trip panel's Close button a
            // 100 × 100 box, 440 units right of and 300 up from its anchor; a negative y, as in
            // Rect(-160, -280, 280, 100), moves the box down.
            return $$"""{ "type": "UnityEngine.RectTransform", "fields": { "anchoredPosition": [{{x}}, {{y}}], "sizeDelta": [{{width}}, {{height}}] } }""";
        }

        /// <summary>Fields of a text that a touch passes through (a label over a button).</summary>
        private const string NotTouched = """, "fields": { "_raycastTarget": false }""";

        /// <summary>
        /// With the anchors at the parent's corners and a sizeDelta of zero, the rect takes the
        /// parent's size with no inset. The start-trip and energy-recovery panels and their
        /// Background and Blocker buttons use it.
        /// </summary>
        private const string Stretch = """{ "type": "UnityEngine.RectTransform", "fields": { "anchorMin": [0, 0], "anchorMax": [1, 1], "sizeDelta": [0, 0] } }""";

        /// <summary>
        /// One difficulty mark, an Image with DifficultImage; the start-trip panel's Difficulty
        /// node holds three of them.
        /// </summary>
        private const string Pip = """{ "name": "Pip", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" }, { "type": "DifficultImage" } ] }""";

        /// <summary>
        /// Static field initializers run in order, and this one uses only consts and methods, so
        /// every fragment is ready when the string is built. TravelManager's _allIslands names the
        /// six islands in the order they are declared, so a new Island call needs a matching ref
        /// there. The areas split the map at x = 150: Rocks at x 120 lies in FirstRegion's
        /// -80..150, and Volcano at x 200 lies in SecondRegion's 150..260. SecondRegion starts
        /// disabled and names the Lighthouse's key "region1_lighthouse" as NeededLighthouse.
        /// Templates and EnergyRecovery start inactive.
        /// </summary>
        private static readonly string Json = $$"""
            { "name": "globalMap_1", "children": [
              { "name": "Canvas", "rect": true, "components": [
                  { "type": "UnityEngine.Canvas" },
                  { "type": "GlobalMapUI", "fields": { "_backpackButton": { "ref": "Canvas/Backpack" },
                    "_buttonOnIsland": { "ref": "Canvas/IslandButton" }, "_startTripUi": { "ref": "Canvas/StartTrip" },
                    "_onMapUi": { "ref": "Canvas/OnMap" } } },
                  { "type": "EnergyManager" } ],
                "children": [
                  { "name": "OnMap", "rect": true },
                  {{Button("Backpack")}},
                  { "name": "Energy", "rect": true, "components": [ { "type": "EnergyUI", "fields": { "_counter": { "ref": "Canvas/Energy/Counter" },
                    "_timeLeft": { "ref": "Canvas/Energy/TimeLeft" }, "_fillImage": { "ref": "Canvas/Energy/Fill" } } } ],
                    "children": [ {{Text("Counter")}}, {{Text("TimeLeft")}}, { "name": "Fill", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" } ] } ] },
                  { "name": "IslandButton", "rect": true,
                    "components": [ { "type": "OnIslandButtonUI", "fields": { "_energyPanel": { "ref": "Canvas/IslandButton/Button/Energy" },
                      "_textEnergyCounter": { "ref": "Canvas/IslandButton/Button/Energy" }, "_enterPanel": { "ref": "Canvas/IslandButton/Button/Enter" },
                      "_travelEnterText": { "ref": "Canvas/IslandButton/Button/Enter" }, "_button": { "ref": "Canvas/IslandButton/Button" },
                      "_energyRecoveryPanel": { "ref": "Canvas/EnergyRecovery" } } } ],
                    "children": [ {{Button("Button", Text("Energy") + ", " + Text("Enter"))}} ] },
                  { "name": "StartTrip", "rect": true,
                    "components": [ {{Stretch}}, { "type": "StartTripUI", "fields": {
                      "_startTripPanel": { "ref": "Canvas/StartTrip/Panel" }, "_closeTripButton": { "ref": "Canvas/StartTrip/Panel/Close" },
                      "_backgroundCloseTripButton": { "ref": "Canvas/StartTrip/Panel/Background" },
                      "_startTripButton": { "ref": "Canvas/StartTrip/Panel/Start" }, "_startFastTripButton": { "ref": "Canvas/StartTrip/Panel/Fast" },
                      "_travelTime": { "ref": "Canvas/StartTrip/Panel/Time" }, "_energyTravelTime": { "ref": "Canvas/StartTrip/Panel/FastTime" },
                      "_energyCounter": { "ref": "Canvas/StartTrip/Panel/Energy" }, "_islandResContent": { "ref": "Canvas/StartTrip/Panel/Resources" },
                      "_difficultContent": { "ref": "Canvas/StartTrip/Panel/Difficulty" },
                      "_islandRequirementsPanel": { "ref": "Canvas/StartTrip/Panel/Requirements" },
                      "_islandRequirementsContent": { "ref": "Canvas/StartTrip/Panel/Requirements/Content" },
                      "_islandRequirementPrefab": { "asset": "UI/Shop/ResourceUIElement" }, "_energyRecoveryPanel": { "ref": "Canvas/EnergyRecovery" },
                      "_islandName": { "ref": "Canvas/StartTrip/Panel/Name" }, "_islandDescription": { "ref": "Canvas/StartTrip/Panel/Description" },
                      "_islandImage": { "ref": "Canvas/StartTrip/Panel/Image" }, "_neededTextKey": { "ref": "Canvas/StartTrip/Panel/Needed" } } } ],
                    "children": [ { "name": "Panel", "rect": true, "components": [ {{Stretch}} ], "children": [
                      {{Button("Background", rect: Stretch)}}, {{Button("Close", rect: Rect(440, 300, 100, 100))}},
                      {{Button("Start", rect: Rect(-160, -280, 280, 100))}}, {{Button("Fast", rect: Rect(160, -280, 280, 100))}},
                      {{Text("Time")}}, {{Text("FastTime")}}, {{Text("Energy")}}, {{Text("Name")}}, {{Text("Description")}}, {{Text("Needed")}},
                      { "name": "Image", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" } ] },
                      { "name": "Resources", "rect": true },
                      { "name": "Difficulty", "rect": true, "children": [ {{Pip}}, {{Pip}}, {{Pip}} ] },
                      { "name": "Requirements", "rect": true, "components": [ {{Rect(0, -150, 600, 100)}} ], "children": [
                        { "name": "Content", "rect": true, "components": [ {{Stretch}}, { "type": "UnityEngine.UI.GridLayoutGroup", "fields": { "_spacing": [20, 0] } } ] } ] } ] } ] },
                  { "name": "EnergyRecovery", "rect": true, "active": false,
                    "components": [ {{Stretch}}, { "type": "EnergyRecovery", "fields": {
                      "_popUpSettings": { "PanelToMove": { "ref": "Canvas/EnergyRecovery/Panel" }, "DisableAtEnd": true, "HidePos": [0, -1500] },
                      "_watchAdObject": { "ref": "Canvas/EnergyRecovery/Panel/WatchAd" }, "_buyButton": { "ref": "Canvas/EnergyRecovery/Panel/Buy" },
                      "_watchAdButton": { "ref": "Canvas/EnergyRecovery/Panel/WatchAd" }, "_modalBlockerButton": { "ref": "Canvas/EnergyRecovery/Panel/Blocker" },
                      "_closeButton": { "ref": "Canvas/EnergyRecovery/Panel/Close" },
                      "_watchAdButtonActiveIndicator": { "ref": "Canvas/EnergyRecovery/Panel/WatchAd" } } } ],
                    "children": [ { "name": "Panel", "rect": true, "components": [ {{Stretch}} ], "children": [
                      {{Button("Blocker", rect: Stretch)}}, {{Button("Buy", rect: Rect(-160, -100, 280, 100))}}, {{Button("Close", rect: Rect(400, 250, 100, 100))}},
                      { "name": "WatchAd", "rect": true, "components": [ {{Rect(160, -100, 280, 100)}}, { "type": "UnityEngine.UI.Image" }, { "type": "UnityEngine.UI.Button" },
                        { "type": "StartTripButtonUI", "fields": { "_cover": { "ref": "Canvas/EnergyRecovery/Panel/WatchAd" } } } ] } ] } ] },
                  { "name": "BoatTimer", "rect": true, "components": [ { "type": "OnPlayerBoatUI", "fields": { "_timerText": { "ref": "Canvas/BoatTimer/Text" } } } ],
                    "children": [ {{Text("Text", NotTouched)}} ] },
                  { "name": "Destination", "rect": true, "components": [
                    { "type": "UnityEngine.RectTransform", "fields": { "anchorMin": [0.5, 1], "anchorMax": [0.5, 1], "anchoredPosition": [0, -150] } },
                    { "type": "DestinationTitleUI", "fields": {
                      "_destinationTitle": { "ref": "Canvas/Destination/Title" }, "_destinationName": { "ref": "Canvas/Destination/Name" } } } ],
                    "children": [ {{Text("Title")}}, {{Text("Name")}} ] },
                  { "name": "DeathIndicator", "rect": true, "components": [ { "type": "Core.GlobalMap.DeathIndicator", "fields": {
                      "_content": { "ref": "Canvas/DeathIndicator/Content" }, "_timer": { "ref": "Canvas/DeathIndicator/Content/Timer" },
                      "_deathIcon": { "asset": "Atlasses/death_icon" } } } ],
                    "children": [ { "name": "Content", "rect": true, "children": [ {{Text("Timer", NotTouched)}} ] } ] },
                  { "name": "AimOnPlayer", "rect": true, "components": [ { "type": "UnityEngine.RectTransform", "fields": { "anchorMin": [1, 0],
                      "anchorMax": [1, 0], "anchoredPosition": [-200, 200], "sizeDelta": [120, 120] } }, { "type": "UnityEngine.UI.Image" }, { "type": "UnityEngine.UI.Button" },
                      { "type": "AimOnPlayerUI", "fields": { "_button": { "ref": "Canvas/AimOnPlayer" } } } ] },
                  { "name": "Offers", "rect": true },
                  { "name": "Templates", "rect": true, "active": false, "children": [
                    { "name": "IslandIcon", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" }, { "type": "UnityEngine.UI.Button" },
                      { "type": "OnIslandIcon", "fields": { "_images": [ { "asset": "Atlasses/difficult_1" }, { "asset": "Atlasses/difficult_2" },
                        { "asset": "Atlasses/difficult_3" } ] } } ] },
                    { "name": "SpecialIcon", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" }, { "type": "UnityEngine.UI.Button" },
                      { "type": "OnSpecialIslandIcon", "fields": { "_sprite": { "asset": "Atlasses/special_island" } } } ] },
                    { "name": "IslandTimer", "rect": true, "components": [ { "type": "UnityEngine.UI.Button" },
                      { "type": "OnIslandTimer", "fields": { "_text": { "ref": "Canvas/Templates/IslandTimer/Text" } } } ], "children": [ {{Text("Text")}} ] } ] } ] },
              { "name": "Main Camera", "tag": "MainCamera", "rotation": [37, 0, 0],
                "components": [ { "type": "UnityEngine.Camera", "fields": { "fieldOfView": 14 } }, { "type": "CameraMover" } ] },
              { "name": "Raft", "components": [ { "type": "UnityEngine.LineRenderer" },
                { "type": "RaftMover", "fields": { "_renderer": { "ref": "Raft" } } } ] },
              { "name": "Islands", "children": [
                {{Island("Home", "region1_home", "FirstRegion", "SpecialIcon", 0, 0,
                    """, { "name": "Pointer", "components": [ { "type": "GlobalMapPointerReciever", "fields": { "_targetWorldOffset": [0, 3, 0] } } ] }""",
                    components: """, { "type": "Core.GlobalMap.IslandPointerModifier" }""")}},
                {{Island("Forest", "region1_forest", "FirstRegion", "IslandIcon", 50, 40)}},
                {{Island("Rocks", "region1_rocks", "FirstRegion", "IslandIcon", 120, -20)}},
                {{Island("Lighthouse", "region1_lighthouse", "FirstRegion", "SpecialIcon", 40, -60)}},
                {{Island("Trader", "region1_trader", "FirstRegion", "SpecialIcon", -50, 50, type: "AreaIslandRandom", shown: false,
                    model: """{ "name": "Timer", "components": [ { "type": "RandomIslandTimer", "fields": { "_timerPrefab": { "ref": "Canvas/Templates/IslandTimer" } } } ] }""")}},
                {{Island("Volcano", "region2_volcano", "SecondRegion", "IslandIcon", 200, 0)}} ] },
              { "name": "TravelManager", "components": [ { "type": "TravelManager", "fields": { "_allIslands": [
                { "ref": "Islands/Home" }, { "ref": "Islands/Forest" }, { "ref": "Islands/Rocks" }, { "ref": "Islands/Lighthouse" },
                { "ref": "Islands/Trader" }, { "ref": "Islands/Volcano" } ] } } ] },
              { "name": "AreaManager", "components": [ { "type": "AreaManager", "fields": { "_areas": [
                { "AreaName": "FirstRegion", "AreaEnabled": true, "MaxX": 150, "MinX": -80, "MaxZ": 80, "MinZ": -80, "LookPoint": [40, 0, 0],
                  "_regionMaterial": { "asset": "Materials/region1" } },
                { "AreaName": "SecondRegion", "AreaEnabled": false, "NeededLighthouse": "region1_lighthouse", "MaxX": 260, "MinX": 150,
                  "MaxZ": 80, "MinZ": -80, "LookPoint": [200, 0, 0], "_regionMaterial": { "asset": "Materials/region2" } } ] } } ] },
              { "name": "Events", "components": [ { "type": "RandomIslandGenerator" },
                { "type": "SpecialOfferManager", "fields": { "_specialOfferContent": { "ref": "Canvas/Offers" },
                  "_specialOfferObject": { "asset": "UI/Shop/SpecialOfferItemHUD" } } },
                { "type": "GlobalMapEventsController", "fields": { "_specialOfferManager": { "ref": "Events" },
                  "_randomIslandGenerator": { "ref": "Events" } } } ] } ] }
            """;

        /// <summary>The scene's root of the last build.</summary>
        public GameObject Root { get; private set; }

        /// <summary>
        /// Each call builds a new object tree from the same JSON, and Root then refers to the
        /// latest one.
        /// </summary>
        public void Build()
        {
            Root = Engine.Build(Json);
        }
    }
}
