/*
 * With a pool of two sources, a looped clip and a one-shot clip take different sources, and a
 * third request gets null. After one second the half-second shot has ended, so its source is
 * handed out again while the looped one still plays.
 */
using UnityEngine;
using Xunit;

public class AudioManagerTests
{
	[Fact]
	public void PoolGivesIdleSourcesAndNoneWhenAllPlay()
	{
		Host.Reset();
		AudioManager manager = null;
		Host.Build(() =>
		{
			manager = new GameObject("AudioManager").AddComponent<AudioManager>();
			manager.numberOfSources = 2;
		});
		AudioClip shot = AudioClip.Create("shot", 0.5f);
		AudioClip music = AudioClip.Create("music", 10f);

		AudioSource looped = manager.playSoundLooped(music);
		AudioSource once = manager.playSoundOnce(shot);
		Assert.NotNull(looped);
		Assert.NotNull(once);
		Assert.NotSame(looped, once);
		Assert.Null(manager.playSoundOnce(shot));

		Host.Run(1f);
		Assert.True(looped.isPlaying);
		Assert.Same(once, manager.playSoundOnce(shot));
		Assert.False(once.loop);
	}
}
