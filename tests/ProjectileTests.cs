using UnityEngine;
using Xunit;

public class ProjectileTests
{
	static GameObject Projectile<T>(string name, bool gravity) where T : Bullet
	{
		GameObject go = Host.Prefab(new GameObject(name));
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.isKinematic = !gravity;
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<SpriteRenderer>();
		T b = go.AddComponent<T>();
		b.anim = go.AddComponent<Animator>();
		b.enemies = LayerMask.GetMask("Player");
		b.velocity = 5f;
		return go;
	}

	/// A bullet manager whose ids 0 and 1 are a throwable and a bullet that flies to its target.
	static void Pool()
	{
		World.Start();
		Host.Build(() =>
		{
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			db.bulletsList = new[]
			{
				new BulletsDatabase.BulletList { bullet = Projectile<Throwable>("Throwable", true), numberOfInstances = 2 },
				new BulletsDatabase.BulletList { bullet = Projectile<ToTargetBullet>("Missile", false), numberOfInstances = 1 },
			};
			Scenes.Set(new GameObject("Bullets").AddComponent<BulletManager>(), "database", db);
		});
	}

	[Fact]
	public void AThrowableRisesAndFallsTheWayItsFlipAndAngleSay()
	{
		Pool();
		EnemFunc.LaunchThrowable(0, new Vector3(0f, 0f, 0f), false, 6f, 60f);
		EnemFunc.LaunchThrowable(0, new Vector3(0f, 0f, 0f), true, 6f, 60f);
		GameObject toLeft = BulletManager.bManager.bullets[0].instances[0];
		GameObject toRight = BulletManager.bManager.bullets[0].instances[1];
		Assert.True(toLeft.GetComponent<Throwable>().flipped);

		World.Run(0.4f);
		Assert.True(toLeft.transform.position.y > 1f);
		Assert.True(toLeft.transform.position.x < -0.5f);
		Assert.True(toRight.transform.position.x > 0.5f);
		Assert.True(toLeft.GetComponent<Rigidbody2D>().velocity.y > 0f);

		World.Run(0.6f);
		Assert.True(toLeft.GetComponent<Rigidbody2D>().velocity.y < 0f);
		Assert.Equal(toLeft.transform.position.y, toRight.transform.position.y, 3);
		Assert.Null(BulletManager.bManager.getBullet(0, Vector3.zero, 0f, false));
	}

	[Fact]
	public void AToTargetBulletReachesItsTarget()
	{
		Pool();
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(3f, -2f, 0f);
		ToTargetBullet missile = EnemFunc.FireProjectile(1, Vector3.zero, false, 5f, 0f).GetComponent<ToTargetBullet>();
		missile.target = target;

		World.Run(0.3f);
		Vector2 gone = missile.transform.position;
		Assert.True(gone.x > 0.5f && gone.y < -0.3f);
		World.Run(1f);
		// a hit jitters the bullet by up to 0.12
		Assert.InRange(missile.transform.position.x, 2.85f, 3.15f);
		Assert.InRange(missile.transform.position.y, -2.15f, -1.85f);
		Assert.True(missile.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hit"));
	}

	[Fact]
	public void AShieldThatLosesItsLifeGoesAndItsOwnerTransforms()
	{
		World.Start();
		ShieldSyveren enemy = null;
		Shield shield = null;
		Host.Build(() =>
		{
			World.Ground();
			GameObject go = new GameObject("ShieldSyveren");
			go.transform.position = new Vector3(5f, 1f, 0f);
			go.AddComponent<BoxCollider2D>();
			enemy = go.AddComponent<ShieldSyveren>();
			enemy.rigid = go.AddComponent<Rigidbody2D>();
			enemy.anim = go.AddComponent<Animator>();
			enemy.life = 5;
			GameObject s = new GameObject("Shield");
			s.transform.SetParent(go.transform, false);
			shield = s.AddComponent<Shield>();
			shield.life = 3;
			enemy.shield = shield;
			GameObject debris = Host.Prefab(new GameObject("Debris"));
			DisposableObject d = debris.AddComponent<DisposableObject>();
			d.rigid = debris.AddComponent<Rigidbody2D>();
			d.box = debris.AddComponent<BoxCollider2D>();
			d.spriteRenderer = debris.AddComponent<SpriteRenderer>();
			d.rotationFrames = 12;
			enemy.prefabs = new[] { Scenes.FootEnemyPrefab(), debris, debris };
			enemy.spawnPoints = new[] { go.transform, go.transform, go.transform };
		});
		World.Step();

		shield.SendMessage("Damage", 1);
		World.Step();
		Assert.True(enemy.anim.GetCurrentAnimatorStateInfo(0).IsName("ShieldHit"));
		Assert.False(enemy.anim.GetBool("Transform"));

		shield.SendMessage("Damage", 2);
		World.Step();
		World.Step();
		Assert.True(shield == null);
		Assert.True(enemy.anim.GetBool("Transform"));
		Assert.Equal(2, Object.FindObjectsOfType<DisposableObject>().Length);
		Assert.Equal(5, enemy.life);
	}
}
