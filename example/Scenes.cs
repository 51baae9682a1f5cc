// Stand-in for the lost scene files and prefabs: builds "Menu", "GameLand" and "GameSea" from the game's classes,
// with their fields set as the scenes would set them. Art is blank: sprites are a size and a colour.
using System.Collections.Generic;
using System.Reflection;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds each scene's objects, components and cross-references in code when SceneManager loads
/// that scene by name.
/// </summary>
public static class Scenes
{
    /// <summary>The scene loaded last.</summary>
    public static string Current;

    public static void Register()
    {
        SceneManager.Register("Menu", () => Build("Menu", Menu));
        SceneManager.Register("GameLand", () => Build("GameLand", GameLand));
        SceneManager.Register("GameSea", () => Build("GameSea", GameSea));
    }

    private static void Build(string name, System.Action builder)
    {
        // Current is set before the builder runs, so anything that reports the scene during
        // construction already sees the new name.
        Current = name;
        builder();
    }

    /// <summary>
    /// The position is set after parenting with worldPositionStays false, so x and y are relative
    /// to the parent. The layer is given by name and looked up through NameToLayer.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged", string layer = "Default")
    {
        var g = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// Prefab names matter because ObjectPool.GetObject looks up stored objects by the prefab's
    /// name.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged", string layer = "Default")
    {
        var g = Obj(name, null, 0, 0, tag, layer);
        g.isPrefab = true;
        return g;
    }

    static T Add<T>(GameObject g) where T : Component, new() => g.AddComponent<T>();

    static SpriteRenderer Sprite(GameObject g, float width, float height, Color color)
    {
        var s = Add<SpriteRenderer>(g);
        s.spriteSize = new Vector2(width, height);
        s.color = color;
        return s;
    }

    /// <summary>
    /// Bodies have no gravity, and collisions never rotate them.
    /// </summary>
    static Rigidbody2D Body(GameObject g)
    {
        var rb = Add<Rigidbody2D>(g);
        rb.gravityScale = 0;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        return rb;
    }

    static CircleCollider2D Circle(GameObject g, float radius, bool trigger = false)
    {
        var c = Add<CircleCollider2D>(g);
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    static BoxCollider2D Box(GameObject g, float width, float height, bool trigger = false)
    {
        var c = Add<BoxCollider2D>(g);
        c.size = new Vector2(width, height);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
    static void Serialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Placed at z -10, in front of the 2D objects at z 0. An orthographicSize of 10 shows 20 world
    /// units vertically.
    /// </summary>
    static GameObject MainCamera(Transform parent = null)
    {
        var cam = Obj("Main Camera", parent, 0, 0, "MainCamera");
        cam.transform.localPosition = new Vector3(0, 0, -10);
        Add<Camera>(cam).orthographicSize = 10;
        return cam;
    }

    static Text TextChild(GameObject parent)
    {
        var text = Add<Text>(Obj("Text", parent.transform));
        return text;
    }

    static void Menu()
    {
        MainCamera();
        Add<MenuPanel>(Obj("MenuPanel"));
    }

    /// <summary>
    /// The player gets the tag and layer "Player", which Host uses to find its input controller and
    /// its position.
    /// </summary>
    static void GameLand()
    {
        MainCamera();
        var player = Obj("Player", null, 0, 0, "Player", "Player");
        Body(player);
        Box(player, 1, 2);
        Add<PlayerInputController>(player);
        Add<PlayerInput>(player);
        var land = Add<PlayerControlLand>(player);
        var sprite = Obj("Sprite", player.transform);
        Sprite(sprite, 1, 2, new Color(1, 0.8f, 0.6f));
        land.sprite = sprite.transform;
        land.animator = Add<Animator>(sprite);
        land.moveSpeed = 4;
        // Sits two units above the player and starts hidden. Status reads the Text on its first
        // child.
        land.DIA = Obj("DIA", player.transform, 0, 2);
        TextChild(land.DIA).text = "石碑上刻着古老的文字";
        land.DIA.SetActive(false);
        // Two interaction sites 22 units apart, at x 11 and x -11.
        Site("EnterSea", InteractType.EnterSea, 11);
        Site("Shibei", InteractType.Shibei, -11);
    }

    /// <summary>
    /// An 8 by 4 trigger box marks the area and the tip floats 3 units above it. Both parameter
    /// lists are empty rather than null.
    /// </summary>
    static void Site(string name, InteractType type, float x)
    {
        var site = Obj(name, null, x, 0);
        Box(site, 8, 4, true);
        var s = Add<InteractableSite>(site);
        s.interactType = type;
        s.tipObject = Obj("Tip", site.transform, 0, 3);
        TextChild(s.tipObject).text = "E";
        s.paramsInt = new List<int>();
        s.paramsString = new List<string>();
    }

    /// <summary>
    /// The asset takes its type's name, such as "O2", and its ball prefab "O2Ball" gets an Image in
    /// the same colour.
    /// </summary>
    static Gas MakeGas(GasType type, Color color, float density, float speed, float damage)
    {
        var gas = ScriptableObject.CreateInstance<Gas>();
        gas.name = type.ToString();
        gas.GasType = type;
        gas.Color = color;
        gas.GasDensity = density;
        gas.speed = speed;
        gas.damage = damage;
        gas.GasObject = Prefab(type + "Ball");
        Add<Image>(gas.GasObject).color = color;
        return gas;
    }

    static MMF_Player Feedback(GameObject g) => Add<MMF_Player>(g);

    /// <summary>
    /// Both fish share movement, sight and health settings and differ only in damage, attack desire
    /// and colour (NormalEnemy 10 and 300, AttackEnemy 15 and 120). The "Enemy" tag is what Status
    /// counts.
    /// </summary>
    static GameObject Fish<T>(string name, float damage, float desire, Color color, LayerMask ground) where T : EnemyBase, new()
    {
        var fish = Prefab(name, "Enemy", "Enemy");
        Body(fish);
        Circle(fish, 0.6f);
        var e = Add<T>(fish);
        var sprite = Obj("Sprite", fish.transform);
        Sprite(sprite, 1.5f, 1, color);
        e.EnemySprite = sprite.transform;
        e.EnemyAnimator = Add<Animator>(sprite);
        e.DamageNum = damage;
        e.MaxAttackDesire = desire;
        e.AttackDesireAdder = 1;
        e.RotateSpeed = 0.1f;
        e.CheckRadio = 20;
        e.moveSpeed = 3;
        e.runMulti = 2;
        e.MaxHp = 40;
        e.RandomRange = new Vector2(2, 5);
        e.BlockMask = ground;
        e.ChangeColor = true;
        e.hitFeedback = Feedback(fish);
        e._p = Add<ParticleSystem>(Obj("DeathParticle", fish.transform));
        return fish;
    }

    /// <summary>
    /// A trigger circle of radius 0.5 on a white 1 by 1 sprite that rises. The caller chooses which
    /// gas it carries.
    /// </summary>
    static GameObject GasBubble(GasType type)
    {
        var bubble = Prefab(type + "Bubble");
        Body(bubble);
        Circle(bubble, 0.5f, true);
        Sprite(bubble, 1, 1, Color.white);
        var b = Add<Bubble>(bubble);
        b.gasType = type;
        b.isFloatingUp = true;
        b.maxSpeed = 3;
        b.acceleration = 2;
        return bubble;
    }

    static GameObject ItemPrefab()
    {
        // The word is a template of its own, which the item holds in m_itemWordObj.
        var word = Prefab("ItemWord");
        Add<TextMesh>(word);
        var item = Prefab("Item");
        var i = Add<Item>(item);
        var billBoard = Obj("BillBoard", item.transform);
        // The trigger sits one unit to the side, tagged "Item", and its ItemCollision points back
        // at the item.
        var anchor = Obj("ColliderAnchor", item.transform, 1, 0, "Item");
        Box(anchor, 1, 1, true);
        Add<ItemCollision>(anchor).item = i;
        // These are private fields, so they can only be filled through reflection.
        Serialized(i, "m_text", "海螺壳");
        Serialized(i, "m_billBoard", billBoard.transform);
        Serialized(i, "m_itemWordObj", word);
        Serialized(i, "m_colliderAnchor", anchor.transform);
        Serialized(i, "m_textOffset", 0.8f);
        Serialized(i, "m_color", new Color(1, 0.9f, 0.3f));
        i.description = "一只海螺壳，里面有海的声音";
        return item;
    }

    static GameObject BulletPrefab()
    {
        var bullet = Prefab("BulletBubble", "Untagged", "Bullet");
        Body(bullet);
        Circle(bullet, 0.5f, true);
        Sprite(bullet, 1, 1, Color.white);
        var b = Add<BulletBubble>(bullet);
        b.settingLocalScale = new Vector3(0.5f, 0.5f, 1);
        b.maxSpeed = 5;
        return bullet;
    }

    /// <summary>
    /// The RawImage starts fully transparent. When the feedback plays, its listeners run in the
    /// order added: alpha to 1, then RawImage (1.5 for Genshin, 2 for StarField), then
    /// DestroyEnemies for Genshin only. Any other T gets no wiring.
    /// </summary>
    static T VideoCanvas<T>(string name) where T : Component, new()
    {
        var canvas = Obj(name);
        var image = Add<RawImage>(Obj("RawImage", canvas.transform));
        image.color = new Color(1, 1, 1, 0);
        var video = Add<VideoPlayer>(canvas);
        var feedback = Feedback(canvas);
        var c = Add<T>(canvas);
        if (c is GenshinCanvas g)
        {
            (g.rawImage, g.videoPlayer, g.genshiFeedback) = (image, video, feedback);
            feedback.actions.AddListener(() => g.InitAlpha(1));
            feedback.actions.AddListener(() => g.RawImage(1.5f));
            feedback.actions.AddListener(g.DestroyEnemies);
        }
        else if (c is StarFieldCanvas s)
        {
            (s.rawImage, s.videoPlayer, s.starFieldFeedback) = (image, video, feedback);
            feedback.actions.AddListener(() => s.InitAlpha(1));
            feedback.actions.AddListener(() => s.RawImage(2));
        }
        return c;
    }

    static void GameSea()
    {
        // A mask with a single bit set at the Ground layer's index; a layer at index 8 would give
        // 256.
        LayerMask ground = 1 << LayerMask.NameToLayer("Ground");

        // 预制体
        var o2 = MakeGas(GasType.O2, new Color(0.6f, 0.9f, 1), 1, 12, 20);
        var co2 = MakeGas(GasType.CO2, new Color(0.5f, 0.5f, 0.5f), 2, 9, 30);
        var normalFish = Fish<NormalEnemy>("NormalEnemy", 10, 300, new Color(1, 0.6f, 0.2f), ground);
        var attackFish = Fish<AttackEnemy>("AttackEnemy", 15, 120, new Color(0.8f, 0.2f, 0.2f), ground);
        var bubbleBoom = Prefab("BubbleBoom");
        Add<Animator>(bubbleBoom);
        Sprite(bubbleBoom, 1, 1, Color.white);

        // GameManager 与界面
        var managerObj = Obj("GameManager");
        var audio = Add<AudioSource>(managerObj);
        var manager = Add<GameManager>(managerObj);
        manager.enemyList = new List<GameObject> { normalFish, attackFish };
        manager.itemList = new List<GameObject> { ItemPrefab() };
        manager.Gas = new List<Gas> { o2, co2 };
        // Status reports the name of whichever of these clips the manager's AudioSource holds.
        manager.AudioClips = new[] { new AudioClip("海面"), new AudioClip("浅海"), new AudioClip("深海"), new AudioClip("海沟") };
        (manager.depth1, manager.depth2, manager.depth3) = (-5, -15, -30);
        manager.maxDis = 30;
        manager.generateFre = 2;
        manager.maxEnemyNum = 6;
        manager.itemGenFre = 5;
        manager.hitFeedBack = Feedback(managerObj);
        manager.bubbleBoomObj = bubbleBoom;
        var hud = Obj("HUD", managerObj.transform);
        manager.meterDepthText = Add<TextMeshProUGUI>(Obj("DepthText", hud.transform));
        var hpObj = Obj("HpBar", hud.transform);
        var hp = Add<PlayerHpInfo>(hpObj);
        hp.MaxHp = 100;
        // Each name is both the object's name and the private field that Serialized fills with a
        // 20 by 100 RectTransform.
        foreach (var part in new[] { "_hpBg", "_hpMask", "_hp" })
        {
            var rect = Obj(part, hpObj.transform).AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(20, 100);
            Serialized(hp, part, rect);
        }
        hp.greenBar = Obj("GreenBar", hpObj.transform);
        hp.redBar = Obj("RedBar", hpObj.transform);
        // Only the green bar starts active, so Status first shows bar=green.
        hp.redBar.SetActive(false);
        hp.text = Add<TextMeshProUGUI>(Obj("KillText", hpObj.transform));
        manager.hpbar = hp;
        var gasObj = Obj("GasInfo", hud.transform);
        var gasInfo = Add<PlayerGasInfo>(gasObj);
        gasInfo.GasRoot = Obj("GasRoot", gasObj.transform).transform;
        gasInfo.MaxGasCapacity = 20;
        gasInfo.paoPao = Add<Image>(Obj("PaoPao", gasObj.transform));

        // 敌人生成点
        manager.enemyPool = Obj("EnemyPool", managerObj.transform).transform;
        // Two spawn points under EnemyPool, at (-15,-20) and (15,-25), each with a 3-unit radius
        // and both fish types.
        foreach (var (x, y) in new[] { (-15f, -20f), (15f, -25f) })
        {
            var point = Add<GeneratePoint>(Obj("GeneratePoint", manager.enemyPool, x, y));
            point.GenRadius = 3;
            point.EnemyList = new List<GameObject> { normalFish, attackFish };
            point.Distance = 8;
            point.maxTime = 2;
        }

        // Host's "type" command writes into this InputField through the panel's inp field.
        Add<LoginPanel>(Obj("LoginPanel")).inp = Add<InputField>(Obj("InputField"));
        Add<StartGamePanel>(Obj("StartGamePanel"));
        Add<Exit>(Obj("ExitButton"));
        var loop = Add<LoopBackground>(Obj("LoopBackground"));
        loop.background1 = Obj("Background1", loop.transform).transform;
        loop.background2 = Obj("Background2", loop.transform).transform;
        Sprite(loop.background1.gameObject, 40, 30, new Color(0.1f, 0.3f, 0.6f));
        Sprite(loop.background2.gameObject, 40, 30, new Color(0.1f, 0.3f, 0.6f));
        loop.scrollSpeed = 2;

        // The player is built after the HUD and is given the bullet template.
        Player(BulletPrefab());

        // Boss 与它的点位
        var points = Obj("BossPoints");
        // Left untagged, so Status does not count the boss among enemies.
        var bossObj = Obj("Boss", null, 0, 0, "Untagged", "Boss");
        Body(bossObj);
        Circle(bossObj, 2);
        Sprite(bossObj, 5, 3, new Color(0.3f, 0.1f, 0.4f));
        var boss = Add<Boss>(bossObj);
        Add<Animator>(bossObj);
        boss.points = new List<Transform>();
        // Three waypoints around (30,-40). The boss depth of -30 equals depth3.
        foreach (var (x, y) in new[] { (30f, -40f), (22f, -36f), (38f, -46f) })
            boss.points.Add(Obj("BossPoint", points.transform, x, y).transform);
        (boss.Maxhp, boss.depth, boss.Speed, boss.rotationSpeed) = (200, -30, 5, 360);
        boss.hitFeedback = Feedback(bossObj);

        // Bubbles spawn from the emitter's own position, four units above the floor at -60.
        var emitter = Add<BubbleEmitter>(Obj("BubbleEmitter", null, 5, -56));
        emitter.spawnPoint = emitter.transform;
        emitter.deltaTime = 3;
        emitter.deltaDeltaTime = 1;
        emitter.BubblePrefabs = new List<GameObject> { GasBubble(GasType.O2), GasBubble(GasType.CO2) };

        // A solid 200 by 4 floor with a trigger child 4.5 high, which reaches 0.25 beyond the
        // solid box above and below.
        var floor = Obj("Ground", null, 0, -60, "Ground", "Ground");
        Box(floor, 200, 4);
        Box(Obj("GroundSurface", floor.transform, 0, 0, "Ground", "Ground"), 200, 4.5f, true);

        // Only the Genshin canvas is wired up: a trigger at (14,6) plays it through
        // BulletCollider.
        var genshin = VideoCanvas<GenshinCanvas>("GenshinCanvas");
        VideoCanvas<StarFieldCanvas>("StarFieldCanvas");
        var target = Obj("BulletTarget", null, 14, 6);
        Box(target, 2, 2, true);
        var bulletCollider = Add<BulletCollider>(target);
        // The event is created here so that a listener can be added to it.
        bulletCollider.OnTriggerEnter = new UnityEngine.Events.UnityEvent();
        bulletCollider.OnTriggerEnter.AddListener(genshin.Play);

        var nanBeng = Add<EffectNanBeng>(Obj("EffectNanBeng", null, -6, -58));
        // Goes from -1 up to 1 at the midpoint and back down to -1.
        nanBeng.curve = new AnimationCurve(new Keyframe(0, -1), new Keyframe(0.5f, 1), new Keyframe(1, -1));
        Add<HitText>(Obj("HitText", null, 0, 3));
    }

    /// <summary>
    /// The camera is a child of the player so it follows the player. The shoot point sits 1.5 units
    /// out along the pointer.
    /// </summary>
    static void Player(GameObject bullet)
    {
        var player = Obj("Player", null, 0, 0, "Player", "Player");
        var p = Add<PlayerController>(player);
        Add<PlayerInputController>(player);
        Add<PlayerInput>(player);
        Body(player);
        Circle(player, 0.5f);
        MainCamera(player.transform);
        p.pointer = Obj("Pointer", player.transform).transform;
        p.shootPoint = Obj("ShootPoint", p.pointer, 0, 1.5f).transform;
        var sprite = Obj("Sprite", player.transform);
        var renderer = Sprite(sprite, 1, 2, new Color(1, 0.8f, 0.6f));
        p.sprite = sprite.transform;
        p.animator = Add<Animator>(sprite);
        var blink = Add<Blink>(sprite);
        blink.renderer = renderer;
        // The blink runs its 0-to-1 curve over 0.3 seconds whenever hitFeedback plays, through the
        // listener added below.
        blink.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        blink.duration = 0.3f;
        p.dashParticle = Add<ParticleSystem>(Obj("DashParticle", player.transform));
        p.deathParticle = Add<ParticleSystem>(Obj("DeathParticle", player.transform));
        p.dialo = Obj("Dialogue", player.transform, 0, 2).transform;
        TextChild(p.dialo.gameObject);
        p.dialo.gameObject.SetActive(false);
        p.bulletPrefab = bullet;
        var feedbacks = Obj("Feedbacks", player.transform);
        p.hitFeedback = Feedback(feedbacks);
        p.hitFeedback.actions.AddListener(blink.StartBlink);
        p.pickFeedBack = Feedback(feedbacks);
        // These feedbacks have no listeners, so playing them only sets their playing flag.
        p.deathFeedBack = Feedback(feedbacks);
        p.attackFeedBack = Feedback(feedbacks);
        p.chargingFeedBack = Feedback(feedbacks);
        p.chargingAttackFeedBackSound = Feedback(feedbacks);
        p.maxHp = 100;
    }
}
