// The game's first scene, as the Unity player loads it: the root objects with the game's own classes,
// their serialized fields filled from data/. Program and the tests both start the game through Setup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Config;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

public static class Scene
{
    public const float FrameTime = 1f / 30f;

    public static string DataDir
    {
        get
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, SourceDir() })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(System.IO.Path.Combine(dir.FullName, "src")) && Directory.Exists(System.IO.Path.Combine(dir.FullName, "host")))
                        return System.IO.Path.Combine(dir.FullName, "data");
            throw new DirectoryNotFoundException("the game's folder (src/, host/, data/) not found");
        }
    }

    static string SourceDir([CallerFilePath] string path = "") => System.IO.Path.GetDirectoryName(path);

    // Fills a scene object's serialized fields from data/<file>.json, where the file exists.
    public static T Load<T>(T target, string file) where T : class
    {
        var path = System.IO.Path.Combine(DataDir, file + ".json");
        if (File.Exists(path)) JsonUtility.FromJsonOverwrite(File.ReadAllText(path), target);
        return target;
    }

    // Creates a root object whose components get their data before they wake, as a loaded scene's do.
    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var added = new List<Component>();
        foreach (var type in components) added.Add(Load(go.AddComponent(type), type.Name));
        foreach (var c in added)
        {
            if (c is Database db) entries.AddRange(db.entries.Where(e => e != null));
            if (c is QuestDatabase qdb) quests.AddRange(qdb.Quests.Where(q => q != null));
        }
        foreach (var c in added) Link(c, new HashSet<object>());
        go.SetActive(true);
        return go;
    }

    // Data names a database entry ({"$type": "ItemData", "id": 3}) where the scene holds a reference to it:
    // such copies are replaced by the database's own entry, as a scene's asset reference would be.
    static readonly List<DatabaseEntry> entries = new List<DatabaseEntry>();
    static readonly List<QuestData> quests = new List<QuestData>();

    static object Linked(object value)
    {
        switch (value)
        {
            case DatabaseEntry e when !entries.Contains(e):
                return entries.Find(x => x.id == e.id && x.GetType() == e.GetType()) ?? e;
            case QuestData q when !quests.Contains(q):
                return quests.Find(x => x.id == q.id) ?? q;
        }
        return value;
    }

    static void Link(object target, HashSet<object> seen)
    {
        if (target == null || !seen.Add(target)) return;
        for (var type = target.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsNotSerialized) continue;
                var value = field.GetValue(target);
                if (value is IList list && !(value is string))
                    for (int i = 0; i < list.Count; i++) { list[i] = Linked(list[i]); Walk(list[i], seen); }
                else if (value != null && !value.GetType().IsValueType && !(value is string))
                {
                    var linked = Linked(value);
                    if (!ReferenceEquals(linked, value)) field.SetValue(target, linked);
                    else Walk(value, seen);
                }
            }
    }

    static void Walk(object value, HashSet<object> seen)
    {
        if (value is ScriptableObject || (value != null && !(value is UnityEngine.Object) && value.GetType().IsDefined(typeof(SerializableAttribute), false)))
            Link(value, seen);
    }

    public static void Setup()
    {
        Runtime.Reset();
        Application.dataPath = System.IO.Path.GetDirectoryName(DataDir);
        entries.Clear();
        quests.Clear();
        FreshStatics();
        // Data first: the databases every other object looks its entries up in.
        Root("Databases", typeof(ItemDatabase), typeof(EntityDatabase), typeof(TaskDatabase), typeof(QuestDatabase), typeof(BankBundles));
        // The walkers' looks name their idle clips (data/UnitAppearance2DSpine.json), as their art does.
        foreach (var look in entries.OfType<EntityData>().Where(e => e.prefab != null).SelectMany(e => e.prefab.GetComponents<UnitAppearance2DSpine>()))
            Load(look, "UnitAppearance2DSpine");
        Root("Main Camera", typeof(Camera), typeof(GameCamera)).tag = "MainCamera";
        Root("EventSystem", typeof(EventSystem));
        // The player before the map and the GUI, which read its parts when they wake; it loads its save or starts
        // a new game one frame after Start.
        Root("Player", typeof(Player), typeof(PlayerItems), typeof(EntitiesController), typeof(CBQuestManager), typeof(QuestManagerCitizen),
            typeof(QuestManagerBoard), typeof(QuestManagerCamelcade), typeof(QuestManagerBoat), typeof(Population), typeof(AreaSavedata), typeof(FriendReward), typeof(AchievementManager));
        Root("Map", typeof(AstarPath), typeof(Map), typeof(AreaManager), typeof(AreaInfoByOrder), typeof(Mimenia.SDK.Road.TheRoad), typeof(Mimenia.SDK.Road.Path),
            typeof(HouseFenceBuilder), typeof(ClickerManager), typeof(CitizenSpawner), typeof(CarSpawner));
        ClickerAreas();
        // The ship flies under a scene object of its own (its route is read in its parent's space).
        Root("FlyingShip", typeof(VehicleRoutes), typeof(FlyingShip)).transform.SetParent(new GameObject("Sky").transform, false);
        // The boat sails on the sea as the ship flies in the sky, with its wake (the particles it plays under way) and its
        // pier, which shows its repaired or broken look (PortViewer).
        var boat = Root("Boat", typeof(VehicleRoutes), typeof(ParticleSystem), typeof(Boat), typeof(PortViewer));
        boat.transform.SetParent(new GameObject("Sea").transform, false);
        // The port's model carries its board of the flying ship's orders, lit once the port is repaired.
        var portBoard = Model("Port", "PortBoard", typeof(PortBoard));
        // and its safe, which plays while an order's reward waits there (QuestManagerBoard.ShowSafe).
        Model("Port", "safe", typeof(Animator));
        // The train is part of the railway station's model, whose view hands it its owner (IEntityView).
        // It waits at the end of its route, on the rails before the station (21.5, 0, 5).
        var train = Model("RailwayStation", "Train", typeof(VehicleRoutes), typeof(Train));
        train.transform.localPosition = new Vector3(0, 0, -3.5f);
        Assets(train, "defaultCarriage");
        Root("Festival", typeof(FestivalManager));
        Root("Boiler", typeof(Boiler));
        Root("Services", typeof(SpecialOffers), typeof(PushNotifications), typeof(BundleManager), typeof(CityBillboard), typeof(CharacterPrefabs));
        // The tourists' stall: the paths its customers walk (data/CustomerStall.json).
        Root("CustomerStall", typeof(CustomerStall));
        // The effects pool (PoolManager.Pools["particles"]) with its puff, which the repaired port plays.
        var puff = DataPrefabs.Create("Puff");
        new GameObject("particle", typeof(ParticleSystem)).transform.SetParent(puff.transform, false);
        Root("particles", typeof(SpawnPool)).GetComponent<SpawnPool>().CreatePrefabPool(new PrefabPool(puff.transform));
        // The delivery station's script sits on its building's model, beside the view and map object it reads.
        var delivery = Model("DeliveryStation", null, typeof(DeliveryStation), typeof(Mimenia.SDK.Entities.MapObject));
        Assets(delivery, "orderLinePrefab", "markPrefab", "car");
        // The prince's model carries his sword, shown once his quest is done.
        Model("Prince", null, typeof(Prince));
        // The storage's model shows the storage's level on its sprite (Store, its sprites by level in data/Store.json).
        Model("Storage", null, typeof(SpriteRenderer), typeof(Store));
        VersionChanges();
        // The GUI root: the manager, the main interface and the windows the code finds rather than opens.
        Root("GUI", typeof(Canvas), typeof(GUIManager), typeof(HUD), typeof(Bubbles), typeof(FontSizeSettings));
        var gui = GameObject.Find("GUI").transform;
        // The map's prefab fields (the car prefabs CarSpawner spawns) as the prefab rules give them.
        GUIManager.Instance.Prepare(GameObject.Find("Map"));
        // The delivery car and the train's carriage, as their prefab rules give them.
        GUIManager.Instance.Prepare(delivery);
        GUIManager.Instance.Prepare(train.GetComponent<Train>().defaultCarriage.gameObject);
        GUIManager.Instance.Prepare(boat);
        GUIManager.Instance.Prepare(portBoard);
        Gui(gui, "WindowBackground", typeof(WindowBackground), typeof(TweenAlpha));
        Gui(gui, "Vignette", typeof(GUIVignette));
        Gui(gui, "SoaringText", typeof(SoaringText));
        Gui(gui, "FestivalFireworks", typeof(FestivalFireworks));
        var main = Gui(gui, "MainInterface", typeof(UIMainInterface), typeof(UIActiveQuest)).transform;
        Gui(main, "QuestNotification", typeof(UIQuestNotification));
        // The HUD's achievements button: its click opens the achievements window (an editor-wired call in the game).
        var achievements = new GameObject("achievementsButton", typeof(UnityEngine.UI.Button));
        achievements.transform.SetParent(main, false);
        achievements.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => WindowBase.Open<UIAchievementInterface>());
        // The HUD's workers against the citizens (WorkPeopleIndicator), set as buildings and the population change (calls wired in
        // the scene in the game): the workers the city's buildings need (their shop packs' PopulationRequired), red when more.
        var workers = new GameObject("workPeopleIndicator", typeof(WorkPeopleIndicator)).GetComponent<WorkPeopleIndicator>();
        workers.transform.SetParent(main, false);
        Action countWorkers = () =>
        {
            if (Player.Current == null || Player.Current.Entities == null || Player.Current.Population == null) return;
            workers.Value = Player.Current.Entities.GetEntities().Where(e => !(e is EntityBuilder)).Sum(e => e.EntityData.GetPackLast(Player.Current)?.PopulationRequired ?? 0);
            if (workers.Value > Player.Current.Population.Value) workers.FinalPulse();
        };
        Population.OnValuesGlobalChanged += _ => countWorkers();
        EntityBase.OnEntityCreate += _ => countWorkers();
        EntityBase.OnEntityDestroy += (_, _) => countWorkers();
        foreach (var window in new[] { typeof(ShopWindow), typeof(UIBank), typeof(UIOrdersInterface), typeof(ItemDropInterface), typeof(UITraningAnim),
            typeof(UIHintInterface), typeof(UINewFestivalInterface), typeof(NeedPeopleMessages), typeof(UITutorialInterface), typeof(UISuperFriendly),
            typeof(UIProgressFestival), typeof(UICarQuests), typeof(UISaleItem), typeof(UIAchievementInterface) })
            Gui(gui, window.Name, window);
        // The offer to store a building dropped on the storage, with its sell button: it offers the building
        // (UIMainInterface's dragged object) for sale instead (an editor-wired call in the game).
        var store = Gui(gui, "UIMoveBuildingsInStorage", typeof(UIMoveBuildingsInStorage));
        var sell = new GameObject("sellButton", typeof(UnityEngine.UI.Button));
        sell.transform.SetParent(store.transform, false);
        sell.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            var building = UIMainInterface.MainInterface.draggedObject.GetComponent<EntityView>().Entity;
            store.GetComponent<UIMoveBuildingsInStorage>().Close();
            UISaleBuilding.Show(building);
        });
        // The prefabs of windows GUIManager makes when asked for, where data/ holds their fields.
        foreach (var type in typeof(WindowBase).Assembly.GetTypes())
            if (typeof(WindowBase).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(System.IO.Path.Combine(DataDir, type.Name + ".json"))
                && gui.Find(type.Name) == null)
            {
                var prefab = (WindowBase)Load(DataPrefabs.Create(type.Name).AddComponent(type), type.Name);
                Link(prefab, new HashSet<object>());
                GUIManager.Instance.AddWindowPrefab(prefab);
            }
        // The player calls the game's [RuntimeInitializeOnLoadMethod] methods once the first scene is loaded
        // (HouseBubbleCreator hooks the producers' bubbles there).
        foreach (var type in typeof(Player).Assembly.GetTypes())
            foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && method.GetParameters().Length == 0)
                    method.Invoke(null, null);
        Runtime.Step(FrameTime);
    }

    // The changes a new version makes to cities saved by an older one (VCReactor): VCFreeArea clears the box of its
    // collider (east of the opening city: a house, the bench, path and road tiles) and, if it stored anything, plays
    // its scene, a dialog telling the player where the buildings went.
    static void VersionChanges()
    {
        var free = Root("VersionChanges", typeof(VCFreeArea)).GetComponent<VCFreeArea>();
        free.Collider.center = new Vector3(16.5f, 0f, 9f);
        free.Collider.size = new Vector3(5f, 2f, 6f);
        var scene = new GameObject("FreeAreaTutorial");
        scene.SetActive(false);
        scene.transform.SetParent(free.transform, false);
        free.LaunchOnTrigger = scene.AddComponent<Mimenia.SDK.Tutorial.Tutorial>();
        scene.AddComponent<Mimenia.SDK.Tutorial.TutorialStageDialog>().Text = new StringLocale("vc_free_area");
        scene.SetActive(true);
    }

    // The map's clicker area (Map/ClickerArea), whose pickups the map's ClickerManager spawns: the scene gives it its owner,
    // data/ClickerArea.json its groups and their bounds (read once the owner is there, as a scene's reference is).
    static void ClickerAreas()
    {
        var go = new GameObject("ClickerArea");
        go.SetActive(false);
        go.transform.SetParent(GameObject.Find("Map").transform, false);
        var area = go.AddComponent<ClickerArea>();
        typeof(ClickerArea).GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(area, ClickerManager.Instance);
        Load(area, "ClickerArea");
        ClickerManager.Instance.Areas.Add(area);
        go.SetActive(true);
    }

    // Scripts an entity type's blank model carries, given their data: on the model itself (child null) or on a child of
    // that name. The model is a prefab asset, so they wake in each view made from it.
    static GameObject Model(string entity, string child, params Type[] components)
    {
        var model = entries.OfType<EntityData>().First(e => e.name == entity).prefab;
        var go = model;
        if (child != null)
        {
            go = new GameObject(child);
            go.transform.SetParent(model.transform, false);
        }
        var added = new List<Component>();
        foreach (var type in components) added.Add(Load(go.AddComponent(type), type.Name));
        foreach (var c in added) Link(c, new HashSet<object>());
        return go;
    }

    // The prefabs a model's scripts copy (a car, a carriage, an order line) are assets beside the model, not parts of
    // it: they stay in the inactive prefab holder and are not copied, nor woken, with each view.
    static void Assets(GameObject part, params string[] names)
    {
        var holder = FindHolder(part.transform);
        foreach (var name in names) part.transform.Find(name).SetParent(holder, false);
    }

    static Transform FindHolder(Transform t)
    {
        while (t.parent != null && t.parent.name != "Prefabs") t = t.parent;
        return t.parent ?? t;
    }

    // A part of the GUI as its prefab holds it: built switched off, given its data and what GUIManager's prefab rules
    // add (rows, badges, sprites), then placed under the GUI root as a live copy, whose parts wake with it.
    static GameObject Gui(Transform gui, string name, params Type[] components)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        var added = new List<Component>();
        foreach (var type in components) added.Add(Load(prefab.AddComponent(type), type.Name));
        foreach (var c in added) Link(c, new HashSet<object>());
        GUIManager.Instance.Prepare(prefab);
        var live = UnityEngine.Object.Instantiate(prefab, gui, false);
        live.name = name;
        live.SetActive(true);
        UnityEngine.Object.Destroy(prefab);
        return live;
    }


    // A new play starts with the game's statics as the player's fresh domain has them: each static field holds again
    // what its type's initializer gave it (collections with the same first contents), nothing of a former scene.
    static List<(FieldInfo field, object value)> initialStatics;

    static void FreshStatics()
    {
        if (initialStatics == null)
        {
            initialStatics = new List<(FieldInfo, object)>();
            // Every initializer first: one type's may subscribe to another's events (Population to EntityData.OnCanBuy).
            foreach (var type in typeof(Player).Assembly.GetTypes())
                if (!type.ContainsGenericParameters) RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var type in typeof(Player).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral)
                        initialStatics.Add((field, Snapshot(field.GetValue(null))));
            }
            return;
        }
        foreach (var (field, value) in initialStatics)
        {
            var current = field.GetValue(null);
            if (current is IList list && !(current is Array) && value is IList first && !field.FieldType.IsArray)
            {
                list.Clear();
                foreach (var item in first) list.Add(item);
            }
            else if (current is IDictionary map && value is IDictionary firstMap)
            {
                map.Clear();
                foreach (DictionaryEntry e in firstMap) map.Add(e.Key, e.Value);
            }
            else if (!field.IsInitOnly && !(current is UnityEngine.Object && value is UnityEngine.Object o && o))
                field.SetValue(null, value is IList || value is IDictionary ? Snapshot(value) : value);
        }
    }

    // Collections are kept as copies of their first contents; anything else as it is.
    static object Snapshot(object value)
    {
        if (value is Array || !(value is IList || value is IDictionary)) return value;
        var copy = Activator.CreateInstance(value.GetType());
        if (value is IList list) foreach (var item in list) ((IList)copy).Add(item);
        else foreach (DictionaryEntry e in (IDictionary)value) ((IDictionary)copy).Add(e.Key, e.Value);
        return copy;
    }
}
