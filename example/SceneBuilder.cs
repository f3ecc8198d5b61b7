// Does what the scene asset does in Unity: builds the camera, Main with its screens and board, and the
// placeholder prefabs whose structure the game looks up, and the behaviours that only the scene creates.
// Every unassigned serialized reference gets a blank; blank curves rise from 0 to 1.
using System;
using System.Linq;
using System.Reflection;
using DiscoDave;
using FENBENOR;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class SceneBuilder
    {
        /// <summary>
        /// DeclaredOnly makes each type in a hierarchy report only its own fields, so Fill visits
        /// each class level once on its way up to Component. NonPublic reaches private
        /// [SerializeField] fields.
        /// </summary>
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Build()
        {
            // The root stays inactive while everything is wired. Behaviours such as Board, whose
            // Awake copies the tile prefab, wake only when root.SetActive(true) runs, and by then
            // their references are filled.
            var root = new GameObject("Scene");
            root.SetActive(false);

            var camera = Child(root.transform, "Main Camera");
            // Main.Start finds DiscoAudio through Camera.main, which looks for this tag.
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            Add<AudioSource>(camera);
            var audio = Add<DiscoAudio>(camera);
            Add<ToneChanger>(camera);
            Add<ScreenshotTaker>(camera);
            // A one-clip array, set in place of the empty array a blank would give.
            Set(audio, "_sfxStreak", new[] { new AudioClip() });

            // Adding Main fills all its serialized references. Each screen, the board and the
            // scene parent become children carrying a filled component. The character holder,
            // because its name ends in Prefab, becomes a separate asset object instead.
            var main = Add<Main>(Child(root.transform, "Main"));
            // Board was filled in turn, so its tile prefab, coin prefab and spectrum processor
            // already exist here.
            var board = Get<Board>(main, "_board");
            board.transform.SetParent(Get<GameObject>(main, "_sceneParent").transform, false);
            var tile = Get<Tile>(board, "_tilePrefab");
            // Board.GetAllMaterials reads each tile's Renderer through GetComponentInChildren, so
            // the prefab needs one before Board.Awake copies it.
            tile.gameObject.tag = "Tile";
            Add<Renderer>(tile.gameObject);
            var coin = Get<GameObject>(board, "_coinPrefab");
            coin.tag = "Coin";
            Add<BoxCollider>(coin).isTrigger = true;
            Add<BoxCollider>(Get<Character>(main, "_characterHolderPrefab").gameObject).size = new Vector3(0.5f, 1f, 0.5f);
            // Four lights, each on its own child with a Renderer. Board.UpdateHit highlights light
            // n-1 for a streak of n, from 1 to 4.
            Set(board, "_comboLights", Enumerable.Range(0, 4).Select(i => Add<SquareLight>(Add<Renderer>(Child(board.transform, "comboLight" + i)).gameObject)).ToArray());
            var spectrum = Get<SpectrumProcessor>(board, "_spectrumProcessor").transform;
            var visualizer = Add<Visualizer>(Child(spectrum, "visualizer"));
            Set(visualizer, "_array", Enumerable.Range(0, 4).Select(i => Add<Renderer>(Child(visualizer.transform, "bar" + i)).transform).ToArray());
            Add<DjVisuals>(Child(spectrum, "dj"));
            Add<Membrane>(Child(spectrum, "membrane"));

            // The disco around the board, and the UI's backgrounds and scalers, as the scene asset holds them.
            var scene = Get<GameObject>(main, "_sceneParent").transform;
            Add<Renderer>(Child(Add<CrowdAnimation>(Child(scene, "crowd")).transform, "dancer"));
            Add<ColorShuffler>(Add<Renderer>(Child(scene, "colorShuffler")).gameObject);
            var hue = Add<HueColorChanger>(Child(scene, "hueColorChanger"));
            Set(hue, "_saturation", 1f);
            Set(hue, "_value", 1f);
            Set(Add<HueScroll>(Child(scene, "hueScroll")), "_offsetSpeed", new Vector2(0.1f, 0f));
            Add<RotateScript>(Child(scene, "rotating"));
            Add<GradientColorChanger>(Child(main.transform, "gradientBackground"));
            Set(Add<RawImageUVScroll>(Child(main.transform, "uvScrollBackground")), "_offsetSpeed", new Vector2(0.1f, 0f));
            Add<ScaleByScreensize>(Child(main.transform, "scaledByScreensize"));
            Add<ScreenSizeScaler>(Child(main.transform, "screenSizeScaler"));
            foreach (var character in GameCharacters.All)
            {
                // Makes each character's PrefabPath loadable through Resources, backed by a model
                // that CharacterModel builds.
                Resources.Register(character.PrefabPath, CharacterModel(character.Name));
            }

            // Fill skips value-type fields, since a boxed int or float is never null. Numbers the
            // game reads are therefore set here by hand.
            Set(Get<ReviveScreen>(main, "_reviveScreen"), "_reviveTime", 5);
            var shareCamera = Get<ShareCamera>(Get<GameOverScreen>(main, "_gameOverScreen"), "_shareCamera");
            Set(shareCamera, "_imageWidth", 512);
            Set(shareCamera, "_imageHeight", 512);
            var mainMenu = Get<MainMenuScreen>(main, "_mainMenuScreen");
            // Moved under the stats banner, matching the hierarchy in the scene asset.
            Get<Text>(mainMenu, "_highScore").transform.SetParent(Get<GameObject>(mainMenu, "_statsBanner").transform, false);
            Get<Text>(mainMenu, "_coins").transform.SetParent(Get<GameObject>(mainMenu, "_statsBanner").transform, false);
            var shop = Get<ShopScreen>(main, "_shopScreen");
            Get<Button>(shop, "_restoreButton").transform.SetParent(Get<GameObject>(shop, "_restoreArea").transform, false);
            // The main menu's logo animation is moved up to the root and also given to the
            // gameplay screen, so both screens drive one instance.
            var logo = Get<LogoAnimation>(mainMenu, "_logoAnimation");
            logo.transform.SetParent(root.transform, false);
            Set(Get<GameplayScreen>(main, "_gameplayScreen"), "_logoAnimation", logo);
            Add<TextLocalizerTag>(Child(Get<GameObject>(mainMenu, "_tapToPlay").transform, "tapToPlayLabel")).Id = "TAP_TO_PLAY";
            Add<TextLocalizerTag>(Child(Get<GameObject>(mainMenu, "_statsBanner").transform, "bestLabel")).Id = "BEST";

            // Every Main field holding an IScreen that is a Component is hidden before the root
            // wakes, so screens start inactive. SceneScreen is not among them, because Main.Start
            // creates it and it is not a field.
            foreach (var screen in typeof(Main).GetFields(FIELDS).Select(f => f.GetValue(main)).OfType<IScreen>().OfType<Component>())
            {
                screen.gameObject.SetActive(false);
            }
            root.SetActive(true);
        }

        // A character model: a body with a renderer and the four limbs that GameData looks up.
        private static GameObject CharacterModel(string name)
        {
            var model = new GameObject(name);
            Engine.MarkAsset(model);
            Add<Renderer>(model);
            foreach (var limb in new[] { "LeftArm", "RightArm", "LeftLeg", "RightLeg" })
            {
                Child(model.transform, limb);
            }
            return model;
        }

        private static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            // false keeps the child's local position, rotation and scale instead of its world
            // placement.
            child.transform.SetParent(parent, false);
            return child;
        }

        private static T Add<T>(GameObject go) where T : Component => (T)AddAndFill(go, typeof(T));

        private static Component AddAndFill(GameObject go, Type type)
        {
            // Reuses a component of that type if the object already has one. It then fills every
            // component on the same object, including earlier ones. Fill leaves assigned fields
            // alone, so a repeated pass only reaches fields that are still empty.
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            foreach (var c in go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
            {
                Fill(c);
            }
            return component;
        }

        // Fills every unassigned serialized field with a blank child, component, asset or prefab.
        private static void Fill(Component component)
        {
            // A Renderer without a material gets a new one, so reads of its material find one.
            if (component is Renderer renderer && renderer.sharedMaterial == null)
            {
                renderer.sharedMaterial = new Material();
            }
            // Walks from the concrete type up to Component, not including Component itself, and
            // reads each level's own public and [SerializeField] fields.
            for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(FIELDS).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    // A field counts as assigned unless it is null, or is a UnityEngine.Object
                    // that equals null under Unity's overloaded ==, such as a destroyed object.
                    // Value types are never null, so they are always skipped.
                    if (field.GetValue(component) != null && !(field.GetValue(component) is UnityEngine.Object o && o == null))
                    {
                        continue;
                    }
                    // Leading underscores are trimmed: _tilePrefab gives the name tilePrefab, used
                    // both for the blank object and for the Prefab test.
                    object blank = Blank(component, field.FieldType, field.Name.TrimStart('_'));
                    // Strings, interfaces and classes without a public parameterless constructor
                    // get no blank and stay unassigned.
                    if (blank != null)
                    {
                        field.SetValue(component, blank);
                    }
                }
            }
        }

        private static object Blank(Component owner, Type type, string name)
        {
            // The checks run in this order: curve, array, name ending in Prefab, GameObject,
            // Component, then any other object. The first that matches decides the blank.
            if (type == typeof(AnimationCurve))
            {
                return AnimationCurve.EaseInOut(0, 0, 1, 1);
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            // A field named as a prefab becomes a separate object marked as an asset, not a child.
            // _coinPrefab gives a bare GameObject named coinPrefab, and _tilePrefab gives one
            // carrying a filled Tile.
            if (name.EndsWith("Prefab"))
            {
                var prefab = new GameObject(name);
                Engine.MarkAsset(prefab);
                return type == typeof(GameObject) ? (object)prefab : AddAndFill(prefab, type);
            }
            if (type == typeof(GameObject))
            {
                return Child(owner.transform, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // The new component is filled recursively, so a whole chain of referenced objects
                // is created at once. A button also gets a Text child named label.
                var component = AddAndFill(Child(owner.transform, name), type);
                if (component is Button)
                {
                    Add<Text>(Child(component.transform, "label"));
                }
                return component;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || (type.IsClass && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null))
            {
                // nonPublic true would let Activator use a non-public parameterless constructor.
                // The test above admits only types that have a public one or that derive from
                // UnityEngine.Object.
                return Activator.CreateInstance(type, true);
            }
            return null;
        }

        private static T Get<T>(object owner, string field) => (T)FieldOf(owner, field).GetValue(owner);

        private static void Set(object owner, string field, object value) => FieldOf(owner, field).SetValue(owner, value);

        /// <summary>
        /// Searches only the runtime type for a non-public instance field. Get and Set therefore
        /// cannot reach public fields or private fields of base classes.
        /// </summary>
        private static FieldInfo FieldOf(object owner, string field) => owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
