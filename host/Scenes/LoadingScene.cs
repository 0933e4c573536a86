using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The scene "SceneLoader": the loader with its texts and indicator, and the SharedLogic, which outlives
    /// the scene (a root of its own, as DontDestroyOnLoad keeps roots).</summary>
    public sealed class LoadingScene
    {
        private const string SharedLogicJson = """
            { "name": "UnitySharedLogic", "components": [ { "type": "ConcreteSharedLogic.src.UnitySharedLogic" } ] }
            """;

        private const string LoaderJson = """
            { "name": "SceneLoader", "components": [ { "type": "Core.SceneLoader", "fields": {
                "_versionText": { "ref": "Canvas/Version" }, "_titleText": { "ref": "Canvas/Title" },
                "_informationText": { "ref": "Canvas/Information" }, "_loadingindicator": { "ref": "Canvas/LoadingIndicator" } } } ],
              "children": [ { "name": "Canvas", "rect": true, "components": [ { "type": "UnityEngine.Canvas" } ], "children": [
                { "name": "Version", "rect": true, "components": [ { "type": "UnityEngine.UI.Text" } ] },
                { "name": "Title", "rect": true, "components": [ { "type": "UnityEngine.UI.Text" } ] },
                { "name": "Information", "rect": true, "components": [ { "type": "UnityEngine.UI.Text" } ] },
                { "name": "LoadingIndicator", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" } ] } ] } ] }
            """;

        /// <summary>The texts of the last build: the version, the title and the information line.</summary>
        public Text[] Texts { get; private set; } = new Text[0];

        public void Build()
        {
            Engine.Build(SharedLogicJson);
            var loader = Engine.Build(LoaderJson);
            var texts = loader.GetComponentsInChildren<Text>();
            Texts = new[] { "Version", "Title", "Information" }.Select(n => texts.First(t => t.name == n)).ToArray();
        }
    }
}
