/*
 * Sets and clears gogouhnja's canAdvance and triggers JumpToPlayer when called.
 */
using UnityEngine;

public class GogouhnjaActions : MonoBehaviour
{
	public Gogouhnja gogouhnja;

	void Advance()
	{
		gogouhnja.canAdvance = true;
	}

	void Stop()
	{
		gogouhnja.canAdvance = false;
	}

	void Jump()
	{
		gogouhnja.JumpToPlayer();
	}
}
