/*
 * Checks single rules of the game's classes, mostly by calling their methods directly instead of
 * through commands. Most tests use Sea(false) so the game stays unstarted. They switch off player
 * control or enemy action where movement or new fish would change the values being checked. Many
 * asserts carry worked numbers, so the comments give the arithmetic that links input to result.
 */
using System.Linq;
using TigerForge;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, through the game's classes in the example's scenes.</summary>
public class RuleTests : Game
{
    [Fact]
    public void GasInfo_StepsWrap_RemoveMovesOn_InputRefusesPastCapacity()
    {
        Sea(false);
        var tank = Tank;
        // The tank starts with twenty O2, so removing 15 leaves 5, and three CO2 make 8. Next
        // steps from O2 to CO2 and then wraps to O2, and Last goes back to CO2. Emptying the three
        // CO2 moves the choice on to O2, and five more removals leave None, a false return and a
        // white gauge.
        tank.gasList.RemoveRange(0, 15);
        for (int i = 0; i < 3; i++) tank.InputGas(GasType.CO2);
        tank.ChooseNextGas();
        Assert.Equal(GasType.CO2, tank.curGasType);
        tank.ChooseNextGas();
        Assert.Equal(GasType.O2, tank.curGasType);
        tank.ChooseLastGas();
        Assert.Equal(GasType.CO2, tank.curGasType);
        for (int i = 0; i < 3; i++) tank.RemoveGas();
        Assert.Equal(GasType.O2, tank.curGasType);
        for (int i = 0; i < 5; i++) tank.RemoveGas();
        Assert.Equal(GasType.None, tank.curGasType);
        Assert.False(tank.RemoveGas());
        Assert.Equal(Color.white, tank.paoPao.color);
        // Twenty O2 then fit, and the twenty-first unit, here CO2, is refused.
        for (int i = 0; i < 20; i++) Assert.True(tank.InputGas(GasType.O2));
        Assert.False(tank.InputGas(GasType.CO2));
        Assert.Equal(20, tank.GetGasNum());
    }

    [Fact]
    public void Shots_TapCostsOne_CooldownHolds_ChargedCostsThreeAndAddsDamage()
    {
        Sea();
        Run("aim 1500 540", "shoot on", "wait 0.05", "shoot off", "shoot on", "wait 0.05", "shoot off", "wait 0.1");
        // The second tap falls within the cooldown, so only one bubble exists and only one unit is
        // spent. The 0.3 s wait lets the cooldown pass before the one-second charge, which costs
        // three: 19 becomes 16.
        Assert.Equal(19, Tank.GetGasNum());
        Assert.Single(All<BulletBubble>());
        Run("wait 0.3", "shoot on", "wait 1", "shoot off", "wait 0.05");
        Assert.Equal(16, Tank.GetGasNum());
        var charged = All<BulletBubble>().OrderByDescending(b => b.attactPower).First();
        // (1 - 0.2) / 1.5 x (50 - 20) = 16, within a frame's charge.
        Assert.InRange(charged.attactPower - Manager.GasMap[GasType.O2].damage, 15.4f, 16.6f);
        // Charging also grows the bubble past a scale of 0.6.
        Assert.True(charged.transform.localScale.x > 0.6f);
        Run("wait 0.3", "shoot on", "wait 4", "shoot off", "wait 0.05");
        // Held past maxCargingTime, the extra stays at (1.5 - 0.2) / 1.5 x (50 - 20) = 26.
        Assert.InRange(All<BulletBubble>().Max(b => b.attactPower) - Manager.GasMap[GasType.O2].damage, 25.9f, 26.1f);
    }

    [Fact]
    public void Shots_ChargedWithTooLittleGasIsDiscarded()
    {
        Sea();
        // Two units remain, fewer than the three a charged shot costs. The bubble exists while
        // charging, but on release it is dropped and no gas is taken.
        Tank.gasList.RemoveRange(0, 18);
        Run("shoot on", "wait 0.5");
        Assert.Single(All<BulletBubble>());
        Run("shoot off", "wait 0.05");
        Assert.Equal(2, Tank.GetGasNum());
        Assert.Empty(All<BulletBubble>());
    }

    [Fact]
    public void TakeDamage_WholePoints_OnlyWhileGaming()
    {
        Sea(false);
        // Damage before play leaves hp at 100. After play, 2.7 counts as 2, giving 98, so
        // fractions are dropped, not rounded.
        Player.TakeDamage(50);
        Assert.Equal(100f, Manager.hpbar.CurHp);
        Run("click play");
        Player.TakeDamage(2.7f);
        Assert.Equal(98f, Manager.hpbar.CurHp);
    }

    [Fact]
    public void HpBar_MaskOfFirstHeight_RedUnder30Percent_DeathEventAtZero()
    {
        Sea(false);
        var hp = Manager.hpbar;
        var mask = (RectTransform)hp.transform.GetChild(1);
        int deaths = 0;
        EventManager.StartListening(EventDefines.Event_PlayerDeath, () => deaths++);
        // The mask's height is the hp share of the first full height, 100: 30 of 100 gives 30. 29
        // is under 30 % and swaps the green bar for the red one. After max hp grows to 200, hp 100
        // gives 100 / 200 × 100 = 50. Only hp 0 raises the death event.
        hp.SetCurHp(30);
        Assert.Equal(30f, mask.sizeDelta.y, 3);
        Assert.True(hp.greenBar.activeSelf && !hp.redBar.activeSelf);
        hp.SetCurHp(29);
        Assert.True(!hp.greenBar.activeSelf && hp.redBar.activeSelf);
        hp.AddMaxHp(100);
        hp.SetCurHp(100);
        Assert.Equal(50f, mask.sizeDelta.y, 3);
        Assert.Equal(0, deaths);
        hp.SetCurHp(0);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void DepthBands_BoundaryBelongsToDeeperBand_ClipStartsOnlyOnChange()
    {
        Sea(false);
        Run("call PlayerController.SetControl false");
        var audio = Manager.GetComponent<AudioSource>();
        var bounds = new[] { Manager.depth1, Manager.depth2, Manager.depth3 };
        // Setting each bound exactly gives the next clip id, so a depth on a bound belongs to the
        // deeper band. Half a second after -10, band 1's clip is playing.
        for (int i = 0; i < bounds.Length; i++)
        {
            Manager.SetDepthText(bounds[i]);
            Assert.Equal(i + 1, Manager.curClipId);
        }
        Manager.SetDepthText(-10);
        Assert.Equal(1, Manager.curClipId);
        Run("wait 0.5");
        Assert.Same(Manager.AudioClips[1], audio.clip);
        // The clip is cleared by hand. Moving to -12 stays in band 1, so the clip is not set again
        // and stays null, while the depth text still updates with one decimal.
        audio.clip = null;
        Manager.SetDepthText(-12);
        Run("wait 0.5");
        Assert.Null(audio.clip);
        Assert.Equal("-12.0", Manager.meterDepthText.text);
    }

    [Fact]
    public void GenerateEnemy_StopsAtMax_DestroyedFishFreesPlaceAndCountsKill()
    {
        Sea(false);
        Run("call PlayerController.SetEnemyAct false");
        Manager.maxEnemyNum = 2;
        // Enemy action is off and the cap is 2, so the third request makes nothing. Destroying a
        // fish directly drops the count to 1 and counts as a kill, and the freed place lets the
        // next request succeed.
        for (int i = 0; i < 3; i++) Manager.GenerateEnemy(Manager.enemyList[0], new Vector2(20, 20));
        Run("wait 0.05");
        Assert.Equal(2, All<EnemyBase>().Length);
        Object.Destroy(All<EnemyBase>()[0].gameObject);
        Run("wait 0.05");
        Assert.Equal(1, Manager.CurEnemyCount);
        Assert.Equal(1, Manager.KillFishNum);
        Manager.GenerateEnemy(Manager.enemyList[0], new Vector2(20, 20));
        Run("wait 0.05");
        Assert.Equal(2, All<EnemyBase>().Length);
    }

    [Fact]
    public void GeneratePoint_NoSpawnWhilePlayerWithinDistance()
    {
        Sea(false);
        var point = Find<GeneratePoint>();
        // One unit inside Distance from the player, the point makes nothing. One unit outside, it
        // makes one fish.
        point.transform.position = Player.transform.position + new Vector3(point.Distance - 1, 0, 0);
        point.GenerateOne();
        Assert.Equal(0, Manager.CurEnemyCount);
        point.transform.position = Player.transform.position + new Vector3(point.Distance + 1, 0, 0);
        point.GenerateOne();
        Assert.Equal(1, Manager.CurEnemyCount);
    }

    [Fact]
    public void Item_LeftFacingReversesAndTurnsLetters_ColliderCoversGaps()
    {
        Sea(false);
        var right = Spawn(Manager.itemList[0], 0, 20).transform;
        var left = Spawn(Manager.itemList[0], 0, 30).transform;
        // The second item faces left through a 180° turn about z. Its first letter child shows 壳
        // and is turned 180° locally. Both items get a collider child with x scale 4 × 0.8 = 3.2.
        left.eulerAngles = new Vector3(0, 0, 180);
        Run("wait 0.05");
        foreach (var (item, first, angle) in new[] { (right, "海", 0f), (left, "壳", 180f) })
        {
            var letter = item.GetChild(0).GetChild(0);
            Assert.Equal(first, letter.GetComponent<TextMesh>().text);
            Assert.Equal(angle, letter.localEulerAngles.z);
            Assert.Equal(4 * 0.8f, item.GetChild(1).localScale.x, 4);
        }
    }

    [Fact]
    public void Fish_MoveTurnsToAttackAfterDesire_TouchingPlayerHurtsAndSendsBackToMove()
    {
        Sea();
        var fish = Spawn(Manager.enemyList[0], 10, 0).GetComponent<EnemyBase>();
        // With a desire limit of 10, the fish is still moving at 0.1 s and attacking by 0.25 s.
        // Raising the limit to 1000 keeps the desire from reaching it again in the next 0.05 s.
        // The touch costs 10 hp for 10.7 damage (100 becomes 90) and returns the fish to Move.
        fish.MaxAttackDesire = 10;
        Run("wait 0.1");
        Assert.Equal(EnemyState.Move, fish.CurState);
        Run("wait 0.15");
        Assert.Equal(EnemyState.Attack, fish.CurState);
        fish.MaxAttackDesire = 1000;
        fish.DamageNum = 10.7f;
        fish.transform.position = Player.transform.position + new Vector3(1, 0, 0);
        Run("wait 0.05");
        Assert.Equal(90f, Manager.hpbar.CurHp);
        Assert.Equal(EnemyState.Move, fish.CurState);
    }

    [Fact]
    public void Fish_AttackBlockedByGroundGoesBackToMove_ElseHeadsForPlayer()
    {
        Sea();
        var fish = Spawn(Manager.enemyList[0], 10, 0).GetComponent<EnemyBase>();
        fish.MaxAttackDesire = 1000;
        Run("wait 0.05");
        // A Ground-layer box 1 wide and 10 tall stands at x = 5, between the fish at x = 10 and
        // the origin. A single Engine.Frame in Attack is enough to turn the fish back to Move.
        var rock = new GameObject("Rock") { layer = LayerMask.NameToLayer("Ground") };
        rock.transform.position = new Vector3(5, 0, 0);
        rock.AddComponent<BoxCollider2D>().size = new Vector2(1, 10);
        fish.CurState = EnemyState.Attack;
        Engine.Frame();
        Assert.Equal(EnemyState.Move, fish.CurState);
        Object.Destroy(rock);
        Run("wait 0.05");
        // With the rock destroyed, the attack holds for a second and closes more than 2 units of
        // the distance to the player.
        fish.CurState = EnemyState.Attack;
        float distance = Vector2.Distance(fish.transform.position, Player.transform.position);
        Run("wait 1");
        Assert.Equal(EnemyState.Attack, fish.CurState);
        Assert.True(Vector2.Distance(fish.transform.position, Player.transform.position) < distance - 2);
    }

    [Fact]
    public void Pool_ReusesPushedCopy_NotDestroyedOne()
    {
        Sea(false);
        var prefab = Manager.bubbleBoomObj;
        // Pushing a copy deactivates it, and the next GetObject returns that same copy, active
        // again. A copy that is pushed and then destroyed is not handed out: the next GetObject
        // gives a different object that is live and active.
        var copy = ObjectPool.Instance.GetObject(prefab);
        ObjectPool.Instance.PushObject(copy);
        Assert.False(copy.activeSelf);
        Assert.Same(copy, ObjectPool.Instance.GetObject(prefab));
        Assert.True(copy.activeSelf);
        ObjectPool.Instance.PushObject(copy);
        Object.Destroy(copy);
        Run("wait 0.02");
        var other = ObjectPool.Instance.GetObject(prefab);
        Assert.NotSame(copy, other);
        Assert.True(other != null && other.activeSelf);
    }
}
