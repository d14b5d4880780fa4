/*
 * Checks pickups, breakable rocks, enemy drops, the effect pool and damage flashes by building
 * small scenes inside Host.Build, stepping frames, and reading saved player data, spawned objects
 * and material values. CreditsPrefab supplies payout prefabs, and Bounties gathers every live
 * Credits so rock payouts can be counted. Effect checks go through the shared
 * EffectManager.eManager and GameManager.gManager, so the pool counts follow the size of that
 * manager's effects array.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Pickups, and effects and sound.
public class PickupEffectTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	/// <summary>
	/// Credits lives on a trigger child whose parent and rigid fields point back at the root. Zero
	/// gravity keeps a spawned bounty in place unless it is given a velocity.
	/// </summary>
	static GameObject CreditsPrefab(int value)
	{
		GameObject root = Host.Prefab(new GameObject("Bounty" + value));
		Rigidbody2D rb = root.AddComponent<Rigidbody2D>();
		rb.gravityScale = 0f;
		GameObject pick = new GameObject("Pick");
		pick.transform.SetParent(root.transform, false);
		pick.AddComponent<BoxCollider2D>().isTrigger = true;
		Credits c = pick.AddComponent<Credits>();
		c.parent = root;
		c.rigid = rb;
		c.value = value;
		c.effectId = 0;
		return root;
	}

	static List<Credits> Bounties()
	{
		List<Credits> found = new List<Credits>();
		foreach (Credits c in Object.FindObjectsOfType<Credits>()) found.Add(c);
		return found;
	}

	[Fact]
	public void CreditsPayTheirValueWithTheirEffect()
	{
		World.Start();
		BasicPlayer player = null;
		Host.Build(() =>
		{
			World.Ground();
			player = Scenes.Player(0, new GameObject("Spawn").transform);
		});
		World.Run(0.3f);
		GameObject bounty = Object.Instantiate(CreditsPrefab(30), player.transform.position, Quaternion.identity);
		World.Run(0.1f);
		// Within 0.1 seconds the player collects the 30 into tempCredits, the bounty is destroyed,
		// and one pooled effect is active at the player's x to two decimals.
		Assert.Equal(30, World.Saved().tempCredits);
		Assert.True(bounty == null);
		Effect shown = System.Array.Find(gm.GetComponentsInChildren<Effect>(), e => e.gameObject.activeSelf);
		Assert.NotNull(shown);
		Assert.Equal(player.transform.position.x, shown.transform.position.x, 2);
	}

	[Fact]
	public void ARockPaysPerDamageAbsorbedThenFades()
	{
		World.Start();
		CreditsRock rock = null;
		ParticleSystem dust = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject("Rock");
			rock = go.AddComponent<CreditsRock>();
			rock.minLife = 3;
			rock.maxLife = 4;
			rock.velBounty = 4f;
			rock.spr = go.AddComponent<SpriteRenderer>();
			dust = new GameObject("Dust").AddComponent<ParticleSystem>();
			dust.emitting = false;
			rock.partsEm = new[] { dust };
			rock.bounties = new[] { new CreditsRock.BountyProb { gameObject = CreditsPrefab(1), prob = 1 }, new CreditsRock.BountyProb { gameObject = CreditsPrefab(5), prob = 0 } };
		});
		World.Step();
		// Each point absorbed pays one bounty: 2 damage gives 2 bounties, each worth 1, because
		// the prob 0 entry is never chosen. They leave moving upward.
		rock.Damage(2);
		Assert.Equal(2, Bounties().Count);
		Assert.All(Bounties(), c => Assert.Equal(1, c.value));
		Assert.True(Bounties()[0].rigid.velocity.y > 0f);
		// The second hit pays only one more, so the total stops at three. The sprite hides, dust
		// starts, and the rock moves to Ignore Raycast. After that, further damage pays nothing.
		rock.Damage(5);
		Assert.Equal(3, Bounties().Count);
		Assert.False(rock.spr.enabled);
		Assert.True(dust.emission.enabled);
		Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), rock.gameObject.layer);
		rock.Damage(5);
		Assert.Equal(3, Bounties().Count);
		// The dust stops within 0.3 seconds, and the rock is destroyed within a further 2 seconds.
		World.Run(0.3f);
		Assert.False(dust.emission.enabled);
		World.Run(2f);
		Assert.True(rock == null);
	}

	[Fact]
	public void ADyingEnemyDropsOneWeightedItemAndADestroyedOneToo()
	{
		World.Start();
		GameObject never = Host.Prefab(new GameObject("Never")), always = Host.Prefab(new GameObject("Always"));
		DropItem.Drop[] drops = { new DropItem.Drop { gameObject = never, prob = 0f }, new DropItem.Drop { gameObject = always, prob = 2f } };
		Gosniguh dying = null, gone = null, quiet = null;
		Host.Build(() =>
		{
			foreach (string n in new[] { "Dying", "Gone", "Quiet" })
			{
				GameObject go = new GameObject(n);
				Gosniguh g = go.AddComponent<Gosniguh>();
				g.rigid = go.AddComponent<Rigidbody2D>();
				g.rigid.isKinematic = true;
				g.box = go.AddComponent<BoxCollider2D>();
				g.life = 1;
				go.AddComponent<DropItem>().drops = drops;
				if (n == "Dying") dying = g; else if (n == "Gone") gone = g; else quiet = g;
			}
		});
		World.Step();
		// Counts copies by the "(Clone)" suffix that Instantiate gives them.
		System.Func<string, int> count = n => System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == n + "(Clone)").Length;
		dying.Damage(1);
		World.Run(0.2f);
		Assert.Equal(1, count("Always"));
		Object.Destroy(gone.gameObject);
		World.Step();
		Assert.Equal(2, count("Always"));
		Assert.Equal(0, count("Never"));
		// With weights 0 and 2, Always is picked every time, whether the enemy dies from damage or
		// is destroyed.
		Assert.Same(always, DropItem.getDrop(drops));

		// With loading set, destroying an enemy drops nothing.
		gm.loading = true;
		Object.Destroy(quiet.gameObject);
		World.Step();
		Assert.Equal(2, count("Always"));
	}

	[Fact]
	public void PooledEffectsShakePlayAndGoBackToThePool()
	{
		World.Start();
		EffectManager em = EffectManager.eManager;
		Effect fx = em.effects[0].effect;
		fx.shakes = true;
		fx.shakeAmplitude = new Vector2(0.3f, 0.3f);
		fx.shakeDuration = 0.5f;
		fx.clip = AudioClip.Create("boom", 1f);
		// After the first activation, exactly Length - 1 more activations of id 0 must succeed
		// before the pool returns null. Unknown id 5 also returns null.
		int free = em.effects.Length;
		GameObject a = em.ActivateEffect(0, new Vector3(1f, 1f, 0f), 45f);
		Assert.Same(fx.gameObject, a);
		Assert.Equal(45f, a.transform.eulerAngles.z, 1);
		Assert.True(gm.camara.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().IsShaking);
		fx.playSound();
		Assert.Contains(AudioManager.aManager.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == fx.clip);
		for (int i = 1; i < free; i++) Assert.NotNull(em.ActivateEffect(0, Vector3.zero));
		Assert.Null(em.ActivateEffect(0, Vector3.zero));
		Assert.Null(em.ActivateEffect(5, Vector3.zero));

		Transform holder = new GameObject("Holder").transform;
		// Ending an effect deactivates it and returns it under the manager. recoverEffects does
		// the same for every entry, even one parented to a holder.
		fx.EndEffect();
		Assert.False(fx.gameObject.activeSelf);
		Assert.Same(em.transform, fx.transform.parent);
		em.ActivateEffect(0, Vector3.zero, holder);
		Assert.Same(holder, fx.transform.parent);
		em.recoverEffects();
		Assert.All(em.effects, e => Assert.False(e.g.activeSelf));
		Assert.Same(em.transform, fx.transform.parent);

		EffectCaster caster = new GameObject("Caster").AddComponent<EffectCaster>();
		caster.spawner = caster.transform;
		caster.transform.position = new Vector3(-2f, 0f, 0f);
		caster.CastEffect(0);
		// The caster spawns at its spawner's position, x = -2.
		Assert.Contains(em.effects, e => e.g.activeSelf && e.g.transform.position.x == -2f);
	}

	[Fact]
	public void DamageFlashesColorAndRestoreTheirValues()
	{
		World.Start();
		Colorizer one = null;
		MultipleColorizer many = null;
		Target receiver = null;
		Host.Build(() =>
		{
			one = new GameObject("One").AddComponent<Colorizer>();
			one.spriteRenderer = one.gameObject.AddComponent<SpriteRenderer>();
			one.spriteRenderer.material.SetFloat("_Val", 0.5f);
			many = new GameObject("Many").AddComponent<MultipleColorizer>();
			many.spriteRenderers = new[] { many.gameObject.AddComponent<SpriteRenderer>(), new GameObject("Arm").AddComponent<SpriteRenderer>() };
			receiver = Target.Make("Enemy", new Vector3(50f, 0f, 0f));
			many.damageReceiver = receiver.gameObject;
		});
		World.Step();
		one.SendMessage("Damage", 1);
		many.SendMessage("Damage", 3);
		many.setDamageId(1);
		// Read on the same frame as the messages: hue shift 78 on the single renderer and _Val 1.2
		// on the arm renderer of the multiple colorizer.
		Assert.Equal(78f, one.spriteRenderer.material.GetFloat("_HueShift"));
		Assert.Equal(1.2f, many.spriteRenderers[1].material.GetFloat("_Val"));
		// The multiple colorizer forwards the damage amount and the id to its damageReceiver.
		Assert.Equal(new[] { 3 }, receiver.damages.ToArray());
		Assert.Equal(new[] { 1 }, receiver.ids.ToArray());
		World.Run(0.2f);
		// After 0.2 seconds the single colorizer is back at 0 hue shift and its earlier _Val of
		// 0.5, while the arm's _Val reads 0.
		Assert.Equal(0f, one.spriteRenderer.material.GetFloat("_HueShift"));
		Assert.Equal(0.5f, one.spriteRenderer.material.GetFloat("_Val"));
		Assert.Equal(0f, many.spriteRenderers[1].material.GetFloat("_Val"));
	}
}
