/*
 * Checks whole game features from start to finish. Each test issues text commands (scene, click,
 * move, key, type, aim, shoot, scroll, pad, call, wait) through Run and then reads back scene
 * names, positions, component state and UI text. Time only moves on through wait commands and
 * Engine.Frame, so the order of Run calls and asserts decides which moment each check sees.
 * Several checks reach through GameManager.Instance and ObjectPool.Instance, and they compare
 * destroyed objects with null.
 */
using System.Linq;
using MoreMountains.Feedbacks;
using TigerForge;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, driven from the start's commands.</summary>
public class JobTests : Game
{
    [Fact]
    public void Menu_StartLoadsLandOnce_ExitQuits()
    {
        // The panel is taken from the Menu scene before start is clicked, so the second start
        // below goes through that same panel after GameLand is already loaded. Assert.Same shows
        // the land player was not created again.
        var menu = Find<MenuPanel>();
        Run("click start");
        Assert.Equal("GameLand", Scenes.Current);
        var landPlayer = Find<PlayerControlLand>();
        menu.OnStartGameButtonDown();
        Assert.Same(landPlayer, Find<PlayerControlLand>());
        Run("scene Menu", "click exit");
        Assert.True(host.Quit);
    }

    [Fact]
    public void Land_WalkRightFlipsAndAnimates()
    {
        Run("scene GameLand", "move 1 0", "wait 1");
        var land = Find<PlayerControlLand>();
        Assert.True(land.transform.position.x > 2);
        Assert.Equal(0f, land.transform.position.y);
        // The flip is read from the sprite child's x scale, which is -1 after walking right, not
        // from the player's own transform.
        Assert.Equal(-1f, land.sprite.localScale.x);
        Assert.Equal(1f, land.animator.GetFloat("Walk"));
    }

    [Fact]
    public void Land_SitesShowTip_EnterSeaLoadsSea_ShibeiDialogueOnce()
    {
        // Three seconds of walking left bring the player within reach of the Shibei site, where E
        // shows its tip and the dialogue. After 3.1 s the dialogue closes, and a second E there
        // does not open it again.
        Run("scene GameLand", "move -1 0", "wait 3", "key E", "move 0 0");
        var sites = All<InteractableSite>();
        var land = Find<PlayerControlLand>();
        Assert.True(sites.Single(s => s.name == "Shibei").tipObject.activeSelf);
        Assert.True(land.DIA.activeSelf);
        Run("wait 3.1");
        Assert.False(land.DIA.activeSelf);
        Run("key E");
        Assert.False(land.DIA.activeSelf);
        // Six seconds to the right take the player out of Shibei's reach. The E that follows loads
        // GameSea, so that walk ends within reach of a site that enters the sea.
        Run("move 1 0", "wait 6");
        Assert.False(sites.Single(s => s.name == "Shibei").tipObject.activeSelf);
        Run("key E");
        Assert.Equal("GameSea", Scenes.Current);
    }

    [Fact]
    public void Login_SetsPlayer_EmptyIsBlank()
    {
        Sea(false);
        // Sea(false) leaves the game unstarted. Confirming an empty field stores the placeholder
        // string checked below, not an empty name.
        Run("type Ann", "click confirm");
        Assert.Equal("Ann", Manager.curPlayer);
        Run("type", "click confirm");
        Assert.Equal("[空白]", Manager.curPlayer);
    }

    [Fact]
    public void GameStart_ReadyNextFrame_PlayStartsGaming()
    {
        int ready = 0, started = 0;
        Run("scene GameSea");
        // The listeners are added right after the scene command, before any frame has run. The
        // ready event fires on the second frame, not the first, and the start event fires only
        // after play is clicked.
        EventManager.StartListening(EventDefines.Event_GameReady, () => ready++);
        EventManager.StartListening(EventDefines.Event_GameStart, () => started++);
        Engine.Frame();
        Assert.Equal(0, ready);
        Engine.Frame();
        Assert.Equal(1, ready);
        var background = Find<LoopBackground>().background1;
        Run("click play");
        // The background's height is read just after the click and again half a second later.
        // Equal values mean it does not scroll during that time.
        var y = background.position.y;
        Run("wait 0.5");
        Assert.Equal(1, started);
        Assert.Null(Find<StartGamePanel>());
        Assert.Equal(y, background.position.y);
        Assert.True(Manager.IsGaming);
    }

    [Fact]
    public void Swim_MovesFasterDashing_DepthAndMusicFollow()
    {
        Sea();
        Run("move 1 0", "wait 1");
        var rb = Player.GetComponent<Rigidbody2D>();
        Assert.True(Player.transform.position.x > 3);
        // Speed is taken after one second of swimming, and dashing must add more than 3 units per
        // second to it. After two seconds of diving, the depth text is the player's y with one
        // decimal, and the clip is no longer the one named 海面.
        float speed = rb.velocity.magnitude;
        Run("dash on", "wait 0.5");
        Assert.True(rb.velocity.magnitude > speed + 3);
        Run("dash off", "move 0 -1", "wait 2");
        Assert.Equal(Player.transform.position.y.ToString("F1"), Manager.meterDepthText.text);
        Assert.NotEqual("海面", Manager.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void Shoot_TapFiresOneBubbleOfCurrentGas()
    {
        Sea();
        // A 0.05 s tap fires exactly one bubble and takes one unit from the full tank of 20,
        // leaving 19. The bubble flies right faster than 5 units per second and has the colour of
        // O2, the gas the tank starts with.
        Run("aim 1500 540", "shoot on", "wait 0.05", "shoot off", "wait 0.2");
        var bubble = All<BulletBubble>().Single();
        Assert.Equal(19, Tank.GetGasNum());
        Assert.True(bubble.GetComponent<Rigidbody2D>().velocity.x > 5);
        Assert.Equal(Manager.GasMap[GasType.O2].Color, bubble.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void Gas_EmitterBubbleFillsTank_ScrollColoursPaoPao()
    {
        Sea();
        Run("wait 5");
        Assert.NotEmpty(All<Bubble>());
        // Removing ten of the twenty units leaves room for ten, so the CO2 bubble spawned on the
        // player fills the tank with exactly ten CO2. One scroll step then selects CO2, and the
        // gauge takes its colour.
        Tank.gasList.RemoveRange(0, 10);
        var co2 = Find<BubbleEmitter>().BubblePrefabs.Single(b => b.GetComponent<Bubble>().gasType == GasType.CO2);
        var pos = Player.transform.position;
        Spawn(co2, pos.x, pos.y);
        Run("wait 0.1", "scroll 1");
        Assert.Equal(10, Tank.gasList.Count(g => g == GasType.CO2));
        Assert.Equal(GasType.CO2, Tank.curGasType);
        Assert.Equal(Manager.GasMap[GasType.CO2].Color, Tank.paoPao.color);
    }

    [Fact]
    public void Fish_SpawnWhenFar_UpToMax()
    {
        Sea();
        // The cap is lowered before any waiting, so after ten seconds both the fish objects and
        // the manager's count stop at 3.
        Manager.maxEnemyNum = 3;
        Run("wait 10");
        Assert.Equal(3, All<EnemyBase>().Length);
        Assert.Equal(3, Manager.CurEnemyCount);
    }

    [Fact]
    public void Hits_BubbleDamagesFish_FishFadesAndCounts()
    {
        Sea();
        // The fish sits 3 units right of the bullet's start at y = 10. The hit takes exactly the
        // 20 passed as StartFly's second argument, returns the bullet to the pool inactive and
        // leaves a BubbleBoom animation that is gone a second later.
        var fish = Spawn(Manager.enemyList[0], 6, 10).GetComponent<EnemyBase>();
        Run("wait 0.05");
        var bullet = ObjectPool.Instance.GetObject(Player.bulletPrefab).GetComponent<BulletBubble>();
        bullet.Initialize(new Vector3(3, 10, 0), Vector3.right);
        bullet.StartFly(12, 20);
        Run("wait 0.5");
        Assert.Equal(fish.MaxHp - 20, fish.CurHp);
        Assert.False(bullet.gameObject.activeSelf);
        var boom = All<Animator>().Single(a => a.currentState == "BubbleBoom");
        Run("wait 1");
        Assert.False(boom.gameObject.activeSelf);
        // The next GetObject hands back the same bullet, which is then fired again from 3 units
        // left of the fish. Two seconds later the fish is destroyed and compares as null.
        Assert.Same(bullet.gameObject, ObjectPool.Instance.GetObject(Player.bulletPrefab));
        bullet.Initialize(fish.transform.position - new Vector3(3, 0, 0), Vector3.right);
        bullet.StartFly(12, 20);
        Run("wait 2");
        Assert.True(fish == null);
        Assert.Equal("1", Manager.hpbar.text.text);
    }

    [Fact]
    public void Boss_ReturnsAboveDepth_AttacksClose_Dies()
    {
        Sea();
        var boss = Find<Boss>();
        // Placed at points[2], the boss sets its target to points[0] within 0.1 s and has moved
        // more than 2 units away three seconds later.
        boss.transform.position = boss.points[2].position;
        Run("wait 0.1");
        Assert.Equal(boss.points[0].position, boss.TargetPos);
        Run("wait 3");
        Assert.True(Vector2.Distance(boss.transform.position, boss.points[2].position) > 2);
        Run("call PlayerController.SetControl false");
        // With control off, the player stays 1.5 units right of the boss. The hp checks accept 70,
        // 40 or 10, that is 100 minus one, two or three hits of 30, and each leaves a remainder of
        // 10 when divided by 30.
        Player.transform.position = boss.transform.position + new Vector3(1.5f, 0, 0);
        Run("wait 0.05");
        Assert.True(boss.GetComponent<Animator>().GetBool("Attack"));
        Assert.InRange(Manager.hpbar.CurHp, 10, 70);
        Assert.Equal(10f, Manager.hpbar.CurHp % 30);
        // The player is moved to the origin before the 500 damage, and two seconds later the boss
        // object is destroyed.
        Player.transform.position = Vector3.zero;
        boss.TakeDamage(500);
        Run("wait 2");
        Assert.True(boss == null);
    }

    [Fact]
    public void Death_StopsGame_MenuAfterThreeSeconds_NewManagerNextSea()
    {
        Sea();
        var manager = Manager;
        Run("wait 2.5");
        // 75 damage leaves 25 of 100, which is under 30 %, so the red bar shows. 25 more reach 0
        // and stop the game at once. Counting from that hit, the scene is still GameSea at 2.9 s
        // and is Menu by 3.1 s, and the old manager has been destroyed.
        Player.TakeDamage(75);
        Assert.True(manager.hpbar.redBar.activeSelf);
        Player.TakeDamage(25);
        Assert.False(Manager.IsGaming);
        Run("wait 0.1");
        Assert.Empty(All<EnemyBase>());
        Assert.True(Player.animator.GetBool("isDeath"));
        Run("call PlayerController.SetDialo 海螺壳", "wait 2.8");
        Assert.Equal("GameSea", Scenes.Current);
        Run("wait 0.2");
        Assert.Equal("Menu", Scenes.Current);
        Assert.True(manager == null);
        // A fresh Sea builds a new GameManager whose hp is back at 100.
        Sea();
        Assert.True(Manager != null && Manager.hpbar.CurHp == 100);
    }

    [Fact]
    public void Items_AppearAfterPlay_SpellText_TouchShowsDescription()
    {
        Sea(false);
        // With enemy action off, six seconds before play show no item, while play plus 5.1 s
        // brings one.
        Run("call PlayerController.SetEnemyAct false", "wait 6");
        Assert.Null(Find<Item>());
        Run("click play", "wait 5.1");
        var item = Find<Item>();
        var billBoard = item.transform.GetChild(0);
        // Child 0 holds one TextMesh per letter. Joined, their texts read the word forwards or
        // reversed, depending on which way the item faces (see the left-facing rule test).
        var word = string.Concat(Enumerable.Range(0, billBoard.childCount).Select(i => billBoard.GetChild(i).GetComponent<TextMesh>().text));
        Assert.Contains(word, new[] { "海螺壳", "壳螺海" });
        Run("call PlayerController.SetControl false");
        // With control off, the player is set onto child 1. The touch removes every letter and
        // shows the item's description in the dialogue, which closes within 1.5 s.
        Player.transform.position = item.transform.GetChild(1).position;
        Run("wait 0.1");
        Assert.Equal(0, billBoard.childCount);
        Assert.Equal(item.description, Player.dialo.GetChild(0).GetComponent<Text>().text);
        Assert.True(Player.dialo.gameObject.activeSelf);
        Run("wait 1.5");
        Assert.False(Player.dialo.gameObject.activeSelf);
        // A second item spawned one unit left of the player is also cleared and opens the dialogue
        // again. 13.4 s later the first item is gone while the second is still there.
        var over = Spawn(Manager.itemList[0], Player.transform.position.x - 1, Player.transform.position.y);
        Run("wait 0.1");
        Assert.Equal(0, over.transform.GetChild(0).childCount);
        Assert.True(Player.dialo.gameObject.activeSelf);
        Run("wait 13.4");
        Assert.True(item == null && over != null);
    }

    [Fact]
    public void Controls_XboxLocksCursor_HitRumbles_SetControlHolds()
    {
        Sea();
        // Turning the pad on and choosing the controller way switch the input scheme to Xbox and
        // lock the cursor. The hit makes the pad rumble at low frequency 0.5, and the rumble is
        // paused again within 0.2 s.
        Run("pad on", "call GameManager.SetControlWay true", "wait 0.1");
        Assert.Equal("Xbox", Player.GetComponent<PlayerInput>().currentControlScheme);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Player.TakeDamage(1);
        Player.SetDialo("A");
        Assert.Equal(0.5f, Gamepad.current.lowFrequency);
        Assert.False(Gamepad.current.hapticsPaused);
        Run("wait 0.2");
        Assert.True(Gamepad.current.hapticsPaused);
        // With control off, half a second of move input leaves the body's velocity exactly zero.
        Run("call PlayerController.SetControl false", "move 1 0", "wait 0.5");
        Assert.Equal(Vector2.zero, Player.GetComponent<Rigidbody2D>().velocity);
        Run("pad off");
    }

    [Fact]
    public void EnemyAct_StopsAndRestartsGeneratePoints()
    {
        Sea();
        // Turning enemy action off removes every generate point and fish within 3 s. Turning it
        // back on restores exactly two points, and new fish appear within 2.5 s.
        Run("call PlayerController.SetEnemyAct false", "wait 3");
        Assert.Empty(All<GeneratePoint>());
        Assert.Empty(All<EnemyBase>());
        Run("call PlayerController.SetEnemyAct true", "wait 2.5");
        Assert.Equal(2, All<GeneratePoint>().Length);
        Assert.NotEmpty(All<EnemyBase>());
    }

    [Fact]
    public void Effects_BlinkNanBengHitTextCanvasesBulletCollider()
    {
        Sea();
        var sprite = Player.sprite.GetComponent<SpriteRenderer>();
        // A tenth of a second into the blink the material is tinted, with red at 1 and green below
        // 1. By 0.4 s it is white again.
        Run("call Blink.StartBlink", "wait 0.1");
        Assert.Equal(1f, sprite.material.color.r);
        Assert.True(sprite.material.color.g < 1);
        Run("wait 0.3");
        Assert.Equal(Color.white, sprite.material.color);

        var nanBeng = Find<EffectNanBeng>().transform;
        var y = nanBeng.localPosition.y;
        // Key F sets the NanBeng effect moving in local y. After key G, its height holds still for
        // the next half second.
        Run("key F", "wait 0.5");
        Assert.NotEqual(y, nanBeng.localPosition.y);
        Run("key G");
        y = nanBeng.localPosition.y;
        Run("wait 0.5");
        Assert.Equal(y, nanBeng.localPosition.y);

        var hitText = Find<HitText>();
        // DestroyByTime 0.5 keeps the text alive at 0.4 s, and it is gone by 0.6 s.
        Run("call HitText.DestroyByTime 0.5", "wait 0.4");
        Assert.True(hitText != null);
        Run("wait 0.2");
        Assert.True(hitText == null);

        Run("wait 2");
        var fish = All<EnemyBase>();
        Assert.NotEmpty(fish);
        var genshin = Find<GenshinCanvas>();
        var target = Find<BulletCollider>();
        var bullet = ObjectPool.Instance.GetObject(Player.bulletPrefab).GetComponent<BulletBubble>();
        // A pooled bullet is placed on the BulletCollider and never fired. Within 0.1 s the
        // feedback plays, the raw image is nearly opaque and every fish found beforehand is
        // destroyed. 1.6 s later the image has faded.
        bullet.Initialize(target.transform.position, Vector3.right);
        Run("wait 0.1");
        Assert.True(genshin.genshiFeedback.IsPlaying);
        Assert.NotNull(genshin.rawImage.texture);
        Assert.True(genshin.rawImage.color.a > 0.9f);
        Assert.All(fish, f => Assert.True(f == null));
        Run("wait 1.6");
        Assert.True(genshin.rawImage.color.a <= 0);

        var star = Find<StarFieldCanvas>();
        Run("call StarFieldCanvas.Play", "wait 1");
        // After one second the star field is about half opaque, and it has faded by 2.1 s.
        Assert.InRange(star.rawImage.color.a, 0.4f, 0.6f);
        Run("wait 1.1");
        Assert.True(star.rawImage.color.a <= 0);

        // Once the feedback is stopped, the player touching the same target does not start it
        // again, so only the bullet sets it off.
        genshin.genshiFeedback.StopFeedbacks();
        Player.transform.position = target.transform.position;
        Run("wait 0.1");
        Assert.False(genshin.genshiFeedback.IsPlaying);
    }
}
