using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>
    /// The prefab builder fills a script's empty serialized fields with placeholders the code
    /// can use, and leaves alone what is already set.
    /// </summary>
    public sealed class PrefabBuilderTests
    {
        public sealed class Part : MonoBehaviour
        {
            [SerializeField] private UILabel _label = null;
            public UILabel Label { get { return _label; } }
        }

        public sealed class Page : MonoBehaviour
        {
            [SerializeField] private UIButton _button = null;
            [SerializeField] private GameObject _root = null;
            [SerializeField] private UISprite[] _marks = null;
            [SerializeField] private List<UITexture> _textures = null;
            [SerializeField] private Part _part = null;
            public UILabel Kept;
            private UILabel _notSerialized = null;

            public UIButton Button { get { return _button; } }
            public GameObject Root { get { return _root; } }
            public UISprite[] Marks { get { return _marks; } }
            public List<UITexture> Textures { get { return _textures; } }
            public Part PartOf { get { return _part; } }
            public UILabel NotSerialized { get { return _notSerialized; } }
        }

        [Fact]
        public void EmptyFieldsGetPlaceholdersUnderTheirOwnNames()
        {
            Page page = new GameObject("Page").AddComponent<Page>();
            UILabel kept = PrefabBuilder.Label(page.gameObject, "Kept", "kept");
            page.Kept = kept;

            PrefabBuilder.Fill(page, 1, 3);

            Assert.Equal("_button", page.Button.name);
            Assert.NotNull(page.Button.GetComponentInChildren<UILabel>());
            Assert.Same(page.transform, page.Root.transform.parent);
            Assert.Equal(3, page.Marks.Length);
            Assert.Equal("_marks2", page.Marks[2].name);
            Assert.Equal(3, page.Textures.Count);
            Assert.NotNull(page.PartOf.Label);
            Assert.Same(kept, page.Kept);
            Assert.Null(page.NotSerialized);
        }
    }
}
