/*
 * Exercises the asset, data and utility layer against the engine runtime. Each test registers
 * objects through Engine.PutResource or Engine.PutAddressable, calls the library, and checks the
 * returned objects, names and values, and on failure paths the messages gathered in Errors. The
 * small types declared first give the tests concrete subclasses of the library's settings, data
 * and manager bases. Tests that change static state, such as the scene data loader setup or the
 * event listeners, reset it themselves. The file test works inside a unique temporary folder that
 * it deletes at the end.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SYDENOR.Tests
{
    /// <summary>
    /// In the test below, a mark with true goes with a path registered through PutResource, and a
    /// mark with false goes with one registered through PutAddressable.
    /// </summary>
    [ValueSettingPathMark("Settings/Game", true)]
    public class GameSettings : SValueSetting<GameSettings> { public int _lives; }

    [ValueSettingPathMark("settings/audio.asset", false)]
    public class AudioSettings : SValueSetting<AudioSettings> { public float _volume; }

    public class UnmarkedSettings : SValueSetting<UnmarkedSettings> { }

    public class SpawnData : ScriptableObject { public int _count; }

    public class Weapon : SGameData { public int _damage; }

    /// <summary>
    /// Exposes createGeneralData so the test can build a name-keyed collection from an SDataList,
    /// with a callback applied to the loaded weapons.
    /// </summary>
    public class WeaponManager : SGameDataManager<WeaponManager>
    {
        public _GeneralData<Weapon> Load(SDataList list, System.Action<Weapon> each) => createGeneralData(list, each);
    }

    public class AssetTests : EngineTest
    {
        [Fact]
        public void AssetsLoadInstantiateAndCache()
        {
            var prefab = Engine.NewPrefab("Coin");
            Engine.PutAddressable("items/coin.prefab", prefab);
            var parent = new GameObject("Bag").transform;
            var coin = SAssetsManager.Instance.Instantiate("items/coin.prefab", parent);
            // Instantiating by address is expected to name the copy like Object.Instantiate does
            // and to parent it under Bag.
            Assert.Equal("Coin(Clone)", coin.name);
            Assert.Equal(parent, coin.transform.parent);
            Assert.Equal("Coin(Clone)", SAssetsManager.Instance.InstantiateAsync("items/coin.prefab").Result.name);
            // LoadAsset must hand back the registered prefab object itself, not a copy.
            Assert.Same(prefab, SAssetsManager.Instance.LoadAsset<GameObject>("items/coin.prefab").WaitForCompletion());

            var ptr = AssetPtr<GameObject>.Create<GameObject>("items/coin.prefab");
            Assert.Same(prefab, ptr.asset);
            // Registering another prefab at the same address leaves ptr.asset unchanged, so the
            // pointer keeps the asset it resolved first.
            Engine.PutAddressable("items/coin.prefab", Engine.NewPrefab("Other"));
            Assert.Same(prefab, ptr.asset);

            var ptrs = new AssetPtrs();
            // A failed load returns null and logs the failing address, but the failure is not
            // remembered: the load after Gem is registered succeeds.
            Assert.Null(ptrs.Load<GameObject>("items/gem.prefab"));
            Assert.Contains(Errors, e => e == "load asset fail > items/gem.prefab");
            var gem = Engine.NewPrefab("Gem");
            Engine.PutAddressable("items/gem.prefab", gem);
            Assert.Same(gem, ptrs.Load<GameObject>("items/gem.prefab"));
            // Once loaded, Gem stays cached by AssetPtrs even after the address points to another
            // object.
            Engine.PutAddressable("items/gem.prefab", prefab);
            Assert.Same(gem, ptrs.Load<GameObject>("items/gem.prefab"));
            // Destroying the cached asset makes the next Load resolve the address again, now to
            // prefab. That result is cached in turn, so the later registration of Later is never
            // seen.
            Object.DestroyImmediate(gem);
            Assert.Same(prefab, ptrs.Load<GameObject>("items/gem.prefab"));
            Engine.PutAddressable("items/gem.prefab", Engine.NewPrefab("Later"));
            Assert.Same(prefab, ptrs.Load<GameObject>("items/gem.prefab"));
        }

        [Fact]
        public void ValueSettingsLoadFromTheirMarkedPath()
        {
            var game = ScriptableObject.CreateInstance<GameSettings>();
            game._lives = 3;
            Engine.PutResource("Settings/Game", game);
            var audio = ScriptableObject.CreateInstance<AudioSettings>();
            Engine.PutAddressable("settings/audio.asset", audio);
            // _lives reads 3 only if the instance comes from the registered Resources object
            // rather than from a fresh default.
            Assert.Equal(3, GameSettings.instance._lives);
            Assert.Same(audio, AudioSettings.instance);
            // A type without the path mark gives null and logs an error starting with Path is
            // Null.
            Assert.Null(UnmarkedSettings.instance);
            Assert.Contains(Errors, e => e.StartsWith("Path is Null"));
        }

        [Fact]
        public void SceneDataLoadsForTheActiveSceneOrByPrefix()
        {
            var here = ScriptableObject.CreateInstance<SpawnData>();
            Engine.PutResource("scene_data/SampleScene/spawn", here);
            var there = ScriptableObject.CreateInstance<SpawnData>();
            Engine.PutAddressable("data/Level_2/spawn", there);
            try
            {
                // In Resources mode the path is built as prefix, active scene name, slash and key:
                // scene_data/ + SampleScene + /spawn.
                SceneDataLoader.SetupSceneDataLoader("scene_data/", SceneDataLoader.SceneDataType.Resources, null);
                Assert.Same(here, SceneDataLoader.GetSceneData<SpawnData>("spawn"));
                // A missing key returns null, and the logged error carries the full path that was
                // tried.
                Assert.Null(SceneDataLoader.GetSceneData<SpawnData>("boss"));
                Assert.Contains(Errors, e => e.Contains("load resources data fail : scene_data/SampleScene/boss"));

                // After Level_2 is created, GameAssets mode with prefix data/ and the argument
                // level is expected to reach data/Level_2/spawn, the addressable registered above.
                SceneManager.CreateScene("Level_2");
                SceneDataLoader.SetupSceneDataLoader("data/", SceneDataLoader.SceneDataType.GameAssets, "level");
                Assert.Same(there, SceneDataLoader.GetSceneData<SpawnData>("spawn"));
            }
            finally
            {
                // The loader setup is static, so it is put back to scene_data/ in GameAssets mode
                // even when an assertion fails, which keeps later tests from inheriting this one's
                // setup.
                SceneDataLoader.SetupSceneDataLoader("scene_data/", SceneDataLoader.SceneDataType.GameAssets, null);
            }
        }

        [Fact]
        public void SUtilsLoadersAndInstantiators()
        {
            var prefab = Engine.NewPrefab("Tree");
            Engine.PutResource("Prefabs/Tree", prefab);
            Engine.PutAddressable("prefabs/tree.prefab", prefab);
            var forest = new GameObject("Forest").transform;
            forest.position = new Vector3(5, 0, 0);
            Assert.Same(prefab, SUtils.LoadResourcePrefab("Prefabs/Tree"));
            Assert.Same(prefab, SUtils.LoadPrefabSrcAsset("prefabs/tree.prefab"));
            var a = SUtils.InstantiatePrefabAsset("prefabs/tree.prefab", forest);
            var b = SUtils.InstantiatePrefab(prefab, forest, false);
            var c = SUtils.InstantiateResourcePrefab("Prefabs/Tree", forest);
            // The address and resource instantiators are expected to name their copies plain Tree,
            // while InstantiatePrefab called with false keeps Tree(Clone).
            Assert.Equal(new[] { "Tree", "Tree(Clone)", "Tree" }, new[] { a.name, b.name, c.name });
            // The copy made from Resources under Forest ends up at Forest's world position (5, 0,
            // 0).
            Assert.Equal(new Vector3(5, 0, 0), c.transform.position);
            // A resource path with nothing registered throws rather than returning null.
            Assert.Throws<System.Exception>(() => SUtils.InstantiateResourcePrefab("Prefabs/Bush"));

            var sheet = new Texture2D(64, 32);
            // Both frames are registered under one Resources path, idle first, and as addressable
            // sub-assets written as path[name].
            foreach (var frame in new[] { "idle", "walk" })
            {
                var sprite = Sprite.Create(sheet, new Rect(0, 0, 32, 32), Vector2.zero);
                sprite.name = frame;
                Engine.PutResource("Sprites/Hero", sprite);
                Engine.PutAddressable("sprites/hero.png[" + frame + "]", sprite);
            }
            Engine.PutAddressable("sprites/icon.png", Sprite.Create(sheet, new Rect(0, 0, 8, 8), Vector2.zero));
            Assert.Equal("walk", SUtils.LoadSprite("Sprites/Hero", "walk").name);
            // Index 1 picks the second sprite registered under Sprites/Hero, which is walk, the
            // same one the name lookup finds.
            Assert.Equal("walk", SUtils.LoadSprite("Sprites/Hero", 1).name);
            Assert.Null(SUtils.LoadSprite("Sprites/Hero", "run"));
            Assert.Equal("idle", SUtils.LoadSpriteAsset("sprites/hero.png", "idle").name);
            // A plain address with no sub-asset name returns its single sprite, here 8 wide.
            Assert.Equal(8, SUtils.LoadSprite("sprites/icon.png").rect.width);
        }

        [Fact]
        public void DataListsGameDataAndStringLists()
        {
            var list = ScriptableObject.CreateInstance<SDataList>();
            var sword = ScriptableObject.CreateInstance<Weapon>();
            sword.name = "sword";
            var bow = ScriptableObject.CreateInstance<Weapon>();
            bow.name = "bow";
            Set(list, "_objects", new ScriptableObject[] { sword, bow });
            Set(list, "_paths", new[] { "a", "b", "c" });
            // With the default target type the count follows _objects, which gives 2. Switching to
            // Path counts _paths, which gives 3, and GameObject gives 0 because no game objects
            // were set.
            Assert.Equal(2, list.Count);
            Assert.Same(bow, list.Get<Weapon>(1));
            Set(list, "_targetDataType", SDataList.TargetDataType.Path);
            Assert.Equal(3, list.Count);
            Assert.Equal("c", list.GetPath(2));
            Set(list, "_targetDataType", SDataList.TargetDataType.GameObject);
            Assert.Equal(0, list.Count);

            Set(list, "_targetDataType", SDataList.TargetDataType.ScriptableObject);
            // The callback sets damage to the name's length, so sword gets 5. The result is keyed
            // by asset name and keeps the source list as data_src.
            var weapons = WeaponManager.Instance.Load(list, w => w._damage = w.name.Length);
            Assert.Equal(5, weapons["sword"]._damage);
            Assert.Same(list, weapons.data_src);
            // An unknown name gives null and logs gamedata not found followed by the name.
            Assert.Null(weapons["axe"]);
            Assert.Contains("gamedata not found > axe", Errors);

            var strings = ScriptableObject.CreateInstance<StringListAsset>();
            // An asset whose string list was never set reports length 0.
            Assert.Equal(0, strings.Length);
            Set(strings, "_stringList", new[] { "x", "y" });
            Assert.Equal(2, strings.Length);
            Assert.Equal("y", strings[1]);
        }

        [Fact]
        public void AnimationNamesFallBackByRoleAndDefaultState()
        {
            var group = ScriptableObject.CreateInstance<AnimaGroup>();
            // The third cell has an empty state name, and CheckAnimationExists still finds it
            // through its clip's name, hero_angry_jump.
            group._animations.Add(new AnimaGroup.AnimationCell { _stateName = "hero_run" });
            group._animations.Add(new AnimaGroup.AnimationCell { _stateName = "base_normal_attack" });
            group._animations.Add(new AnimaGroup.AnimationCell { _stateName = "", _animaClip = Engine.NewPrefab("hero_angry_jump") });
            Assert.True(group.CheckAnimationExists("hero_angry_jump"));
            Assert.False(group.CheckAnimationExists("hero_walk"));

            var gen = ScriptableObject.CreateInstance<AnimNameGen>();
            Set(gen, "_fallbackRole", new[] { "hero", "base" });
            Set(gen, "_animGroup", group);
            // run resolves to hero_run through the first role, hero, and angry with jump joins
            // into hero_angry_jump. angry with attack matches no cell and is expected to fall back
            // to base_normal_attack. fly matches nothing, and the logged error mentions base_fly.
            Assert.Equal("hero_run", gen.GetAnimtionName("run"));
            Assert.Equal("hero_angry_jump", gen.GetAnimtionName("angry", "jump"));
            Assert.Equal("base_normal_attack", gen.GetAnimtionName("angry", "attack"));
            Assert.Null(gen.GetAnimtionName("fly"));
            Assert.Contains(Errors, e => e.Contains("base_fly"));
        }

        [Fact]
        public void FileUtilsWorkOnFilesFoldersAndPaths()
        {
            // A GUID folder under the temp path keeps runs apart. Assets/Data is nested below it
            // so the path-name helpers have those segments to return.
            var root = Path.Combine(Path.GetTempPath(), "sydenor-" + System.Guid.NewGuid().ToString("N"), "Assets", "Data");
            try
            {
                // CreateDirectory returns true when it creates the folder and false for a folder
                // that already exists.
                Assert.True(SFileUtils.CreateDirectory(root));
                Assert.False(SFileUtils.CreateDirectory(root));
                Assert.True(SFileUtils.DirectoryExists(root));
                var file = Path.Combine(root, "save.txt");
                SFileUtils.WriteStringToFile(file, "level=3");
                Assert.Equal("level=3", SFileUtils.ReadStringFromFile(file));
                Directory.CreateDirectory(Path.Combine(root, "Sub"));
                SFileUtils.WriteStringToFile(Path.Combine(root, "Sub", "more.json"), "{}");
                SFileUtils.WriteStringToFile(Path.Combine(root, "save.txt.meta"), "");
                // Without recursion only save.txt is listed, because Sub is not entered and the
                // .meta file is left out. With recursion, save.txt and Sub/more.json make 2, and
                // the json filter, which receives the extension without its dot, keeps 1.
                Assert.Single(SFileUtils.GetAllPathInFolder(root));
                Assert.Equal(2, SFileUtils.GetAllPathInFolder(root, null, true).Length);
                Assert.Single(SFileUtils.GetAllPathInFolder(root, ext => ext == "json", true));
                Assert.Equal("Data", SFileUtils.GetParentDirectoryName(file));
                // The full parent name is cut from the Assets segment onward and is expected with
                // a forward slash.
                Assert.Equal("Assets/Data", SFileUtils.GetParentDirectoryFullName(file));
                // Both the folder part and the extension are stripped.
                Assert.Equal("save", SFileUtils.GetFileNameWithPurePath("Assets/Data/save.txt"));
                // The project path is the current directory with a trailing separator.
                Assert.Equal(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar, SFileUtils.GetProjectPath());
                SFileUtils.DeleteFile(file);
                Assert.False(SFileUtils.FileExists(file));
            }
            finally
            {
                // Two GetDirectoryName steps climb from Data past Assets to the GUID folder, so
                // everything the test created is removed.
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(root)), true);
            }

            // Encrypting and then decrypting with the same 16-character key gives back the plain
            // text, and the cipher text differs from it.
            var secret = SFileUtils.RijndaelEncrypt("coins:99", "0123456789abcdef");
            Assert.NotEqual("coins:99", secret);
            Assert.Equal("coins:99", SFileUtils.RijndaelDecrypt(secret, "0123456789abcdef"));
        }

        public class Stats
        {
            /// <summary>
            /// Only _hp carries the copy mark, which is what separates the two copy helpers below.
            /// </summary>
            [FieldCopyMark] public int _hp;
            public int _mp;
            public static int Shared;
        }

        [Fact]
        public void ReflectionAndDeepCopyFollowTheFieldRules()
        {
            var from = new Stats { _hp = 5, _mp = 7 };
            var marked = new Stats();
            // CopyFields copies only marked fields, so _hp becomes 5 and _mp stays 0.
            // CopyPublicFields copies both and gives (5, 7).
            SReflectUtils.CopyFields(from, marked);
            Assert.Equal((5, 0), (marked._hp, marked._mp));
            var all = new Stats();
            SReflectUtils.CopyPublicFields(from, all);
            Assert.Equal((5, 7), (all._hp, all._mp));
            // Copying between different types logs an error mentioning different type.
            SReflectUtils.CopyPublicFields(from, new AIConf());
            Assert.Contains(Errors, e => e.Contains("different type"));

            // SetField writes 9 into _mp by name, and the deep copies below carry that value over.
            SReflectUtils.SetField(from, "_mp", 9);
            Assert.Equal(9, SReflectUtils.GetField<int>(from, "_mp"));
            // A missing field gives the default 0 and logs not find field followed by the name.
            Assert.Equal(0, SUtils.GetField<int>(from, "_sp"));
            Assert.Contains(Errors, e => e.Contains("not find field : _sp"));
            Assert.Equal(typeof(BoxCollider), SReflectUtils.GetUnityType("UnityEngine.BoxCollider"));
            Assert.Equal(typeof(SPool), SReflectUtils.GetCustomType("SYDENOR.SPool"));

            // DeepCopy of a list makes a new Stats with _mp 9. With true as the second argument,
            // the array copy is expected to leave _mp at 0.
            var copies = SDeepCopyUtils.DeepCopy(new List<Stats> { from });
            Assert.NotSame(from, copies[0]);
            Assert.Equal(9, copies[0]._mp);
            Assert.Equal(0, SDeepCopyUtils.DeepCopy(new[] { from }, true)[0]._mp);
            var ints = new[] { 1, 2 };
            // DeepCopyStruct returns a new array for value-type elements and null for an array of
            // class instances.
            Assert.NotSame(ints, SDeepCopyUtils.DeepCopyStruct(ints));
            Assert.Null(SDeepCopyUtils.DeepCopyStruct(new[] { from }));

            Assert.Equal(new byte[] { 1, 2, 3 }, SMiscUtils.Concat(new byte[] { 1 }, new byte[] { 2, 3 }));
            // A null first array yields just the bytes of the second.
            Assert.Equal(new byte[] { 4 }, SMiscUtils.Concat(null, new byte[] { 4 }));
            Assert.Equal(SColorEnum.Red, SMiscUtils.StringToEnum<SColorEnum>("Red"));
            Assert.True(SMiscUtils.CheckTargetStringInArray("b", new[] { "a", "b" }));
            Assert.False(SMiscUtils.CheckTargetStringInArray("b", null));
        }

        [Fact]
        public void MathRandomAndSceneQueryHelpers()
        {
            var user = new GameObject("user").transform;
            user.position = new Vector3(0, 3, 0);
            // User's XZ position is the origin and the target is (0, 0, 4). The point 2 units from
            // the target towards the user is (0, 0, 2), with y 0 even though user sits at y 3.
            Assert.Equal(new Vector3(0, 0, 2), SUtils.FarAwayFrom(user, new Vector3(0, 0, 4), 2));
            Assert.Equal(new Vector2(1.5f, 0.5f), SUtils.LerpV2(Vector2.zero, new Vector2(4, 1), 0.5f, 1.5f));
            // y is ignored: sqrt(3*3 + 4*4) = 5.
            Assert.Equal(5f, SUtils.GetDistance_XZ(new Vector3(3, 9, 4), Vector3.zero));
            Assert.True(SUtils.CheckLeft(new Vector3(2, 0, 0), Vector3.zero));
            // -370 is wrapped by whole turns: -370 + 720 = 350.
            Assert.Equal(350f, SUtils.ToDeg360(-370), 3);
            Assert.Equal(90f, SUtils.GetRadPlaneXZDeg(user, new Vector3(1, 0, 0)), 3);
            Assert.True(SUtils.PointBehindTarget(new Vector3(0, 0, -1), user));
            // The range is half-open: 1 lies in [1, 2) and 2 does not.
            Assert.True(SUtils.CheckValueInRange(1, new Vector2(1, 2)) && !SUtils.CheckValueInRange(2, new Vector2(1, 2)));
            // A 200 by 100 sprite fitted into 50 by 50 is scaled by 0.25 to 50 by 25, keeping its
            // aspect ratio.
            Assert.Equal(new Vector2(50, 25), SUtils.SpriteFitSize(Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero), new Vector2(50, 50)));
            // Each item is written as [index]value followed by a comma, trailing comma included.
            Assert.Equal("[0]a,[1]b,", SUtils.GetListString<string>(new[] { "a", "b" }));
            Assert.Equal(-1, SUtils.FindIndexOfStrings("z", new[] { "a" }));

            var data = new[] { 1, 2, 3, 4, 5 };
            SUtils.Shuffe(ref data);
            // A sum of 15 shows the shuffle keeps the same elements.
            Assert.Equal(15, System.Linq.Enumerable.Sum(data));
            var orders = new HashSet<string>();
            // 600 shuffles of three items are expected to produce all 3! = 6 orders.
            for (int i = 0; i < 600; i++)
            {
                var abc = new[] { 1, 2, 3 };
                SUtils.Shuffe(ref abc);
                orders.Add(string.Join("", abc));
            }
            Assert.Equal(6, orders.Count);
            var picked = new List<int>();
            // Asking for 5 values out of 3 gives each value exactly once, so picks do not repeat
            // and stop at the list size.
            SUtils.RandomValues(new List<int> { 1, 2, 3 }, picked, 5);
            Assert.Equal(new[] { 1, 2, 3 }, System.Linq.Enumerable.OrderBy(picked, x => x));
            // Only index 1 has any weight, so it is the one chosen.
            Assert.Equal(1, SUtils.RandomSelectByWeight(new[] { 0f, 1f, 0f }));

            var root = new GameObject("Level");
            var arm = new GameObject("Arm"); arm.transform.SetParent(root.transform);
            var hand = new GameObject("Hand"); hand.transform.SetParent(arm.transform);
            hand.AddComponent<BoxCollider>();
            root.AddComponent<BoxCollider>();
            Assert.Same(root.transform, SUtils.FindTransformParent(hand.transform, "Level"));
            Assert.Same(hand.transform, SUtils.FindTransformRecurse(root.transform, "Hand"));
            // The root and the nested Hand both carry a BoxCollider, so the recursive search finds
            // 2.
            Assert.Equal(2, SUtils.FindComponentsRecurse<BoxCollider>(root.transform).Length);
            Assert.Same(arm, SUtils.FindInSceneRootNode("Level", "Arm"));
            Assert.Same(arm, SUtils.FindSceneObject("Arm"));
            var roots = new List<GameObject>();
            SUtils.GetAllSceneRootNode(roots);
            // At this point only user and Level are scene roots, listed in creation order, since
            // Arm and Hand are children.
            Assert.Equal(new[] { "user", "Level" }, roots.ConvertAll(g => g.name));
            Assert.True(SUtils.CheckSceneIsActive("SampleScene"));
            // The scene name match ignores case, and a name with no scene gives null.
            Assert.Equal("SampleScene", SUtils.GetCurrentSceneByName("samplescene").Value.name);
            Assert.Null(SUtils.GetCurrentSceneByName("menu"));
            var crate = new GameObject("Crate");
            crate.transform.SetParent(new GameObject("Props").transform);
            Assert.Same(crate.AddComponent<BoxCollider>(), SUtils.FindSceneComponent<BoxCollider>("Crate"));

            int heard = 0;
            // Listeners are cleared first so that only this handler hears ping. The 2 passed to
            // Trigger arrives as args[0].
            SEventManager.Dispose();
            SUtils.Event("ping", args => heard += (int)args[0]);
            SUtils.Trigger("ping", 2);
            Assert.Equal(2, heard);
        }

        [Fact]
        public void CurvesBoxesAndPositions()
        {
            // At t 0.5 the weights are 0.25, 0.5 and 0.25: 0.5*(1, 2, 0) + 0.25*(2, 0, 0) = (1, 1,
            // 0).
            Assert.Equal(new Vector3(1, 1, 0), SBezierUtils.Bezier2(0.5f, Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0)));
            var curve = SBezierUtils.CreateBezier2(Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0));
            Assert.Equal(new Vector3(1, 1, 0), curve.GetNextPoint(0.5f));
            // The curve is at t 0.5 after GetNextPoint. A step of 0.8 is capped at t 1, so the
            // delta is the end (2, 0, 0) minus (1, 1, 0), which is (1, -1, 0). A further step at t
            // 1 gives a zero delta.
            Assert.Equal(new Vector3(1, -1, 0), curve.GetDeltaLimit_1(0.8f));
            Assert.Equal(1f, curve.GetT());
            Assert.Equal(Vector3.zero, curve.GetDeltaLimit_1(0.5f));
            var cubic = SBezierUtils.CreateBezier3(Vector3.zero, new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0));
            // At t 0.5 the cubic weights are 0.125, 0.375, 0.375 and 0.125, giving (0.375 + 0.125,
            // 0.375 + 0.375, 0) = (0.5, 0.75, 0).
            Assert.Equal(new Vector3(0.5f, 0.75f, 0), cubic.GetNextPoint(0.5f));
            Assert.Equal(new Vector3(1, 0, 0), cubic.GetPoint(1));
            // Passing cubic as the last argument reinitialises it, so t restarts and the same step
            // gives the same point again.
            SBezierUtils.CreateBezier3(Vector3.zero, new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0), cubic);
            Assert.Equal(new Vector3(0.5f, 0.75f, 0), cubic.GetNextPoint(0.5f));

            var a = new SBox { _center = Vector3.zero, _halfSize = Vector3.one };
            // Containment includes the faces: (1, -1, 0.5) lies on the edge of a box with
            // half-size 1.
            Assert.True(a.Contains(new Vector3(1, -1, 0.5f)));
            Assert.False(a.Contains(new Vector3(0, 1.1f, 0)));
            // Centres 1.9 apart overlap because the half-sizes sum to 2, while centres 2.1 apart
            // do not.
            Assert.True(a.Overlap(new SBox { _center = new Vector3(1.9f, 0, 0), _halfSize = Vector3.one }));
            Assert.False(a.Overlap(new SBox { _center = new Vector3(0, 0, 2.1f), _halfSize = Vector3.one }));

            var editor = new GameObject("zone").AddComponent<SBoxEditor>();
            editor.transform.position = new Vector3(10, 0, 0);
            editor._halfSize = new Vector3(2, 1, 1);
            // The box follows the transform: with centre x 10 and half-size x 2, x spans 8 to 12.
            Assert.True(editor.GetBox().Contains(new Vector3(11.5f, 0, 0)));
            Assert.Equal(8f, editor.GetMinX());

            var target = new GameObject("target").transform;
            var mover = new GameObject("mover").transform;
            mover.position = new Vector3(0, 5, -1);
            // Seen from the target at the origin, mover's XZ direction is -z. Set to distance 3 it
            // becomes (0, 0, -3), with y coming out 0.
            Assert.Equal(new Vector3(0, 0, -3), SPositionUtils.ModifyPosDistanceFrom_XZ(mover, target, 3));
        }
    }
}
