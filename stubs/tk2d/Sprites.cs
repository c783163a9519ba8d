// Stand-in for 2D Toolkit's sprites: sprite collections (tk2dSpriteCollectionData, tk2dSpriteDefinition),
// tk2dBaseSprite / tk2dSprite, and sprite animations (tk2dSpriteAnimation, its clips and frames,
// tk2dAnimatedSprite). They keep the collection, sprite, colour and scale and run clips in the frame
// loop; nothing is drawn. A blank collection (no definitions) or a blank animation (no clips) stands for
// art that isn't here: ids and names that are not in it never throw.
using System;
using UnityEngine;

/// <summary>One sprite of a collection: its name and the geometry the mesh builders read.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public Vector3[] positions = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public int[] indices = new int[0];
	public int materialId = 0;
	/// <summary>Centre and size of the sprite before trimming.</summary>
	public Vector3[] untrimmedBoundsData = new Vector3[2];
}

/// <summary>A collection of sprites, addressed by id (the index) or name.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];

	/// <summary>The id of the sprite with this name; 0 when there is none.</summary>
	public int GetSpriteIdByName (string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; ++i)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return 0;
	}
}

/// <summary>A sprite of a collection, with its colour and scale.</summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;
	[SerializeField] protected int _spriteId = 0;

	public Color color { get { return _color; } set { _color = value; } }

	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	/// <summary>The sprite shown; kept within the collection's sprites when it has any.</summary>
	public int spriteId
	{
		get
		{
			return _spriteId;
		}
		set
		{
			int count = collection != null ? collection.spriteDefinitions.Length : 0;
			_spriteId = count > 0 ? Mathf.Clamp(value, 0, count - 1) : value;
		}
	}

	public void SwitchCollectionAndSprite (tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>The id of the sprite with this name in the collection; 0 when there is none.</summary>
	public int GetSpriteIdByName (string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

/// <summary>One frame of a clip: a sprite of a collection.</summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId = 0;
}

/// <summary>A named run of frames at fps frames a second, looping or played once.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once,
	}

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>A library of clips, addressed by id (the index) or name.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The id of the clip with this name; -1 when there is none.</summary>
	public int GetClipIdByName (string name)
	{
		for (int i = 0; i < clips.Length; ++i)
			if (clips[i] != null && clips[i].name == name) return i;
		return -1;
	}
}

/// <summary>
/// A sprite that plays clips of its anim: each frame shows its sprite in turn, at the clip's fps, in
/// the frame loop. A Once clip stops when its frames have run.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim;
	/// <summary>The clip Play() plays: the last one played, or the one set beforehand.</summary>
	public int clipId = 0;
	public bool playAutomatically = false;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	bool playing;

	void Start ()
	{
		if (playAutomatically) Play();
	}

	public int GetClipIdByName (string name)
	{
		return anim != null ? anim.GetClipIdByName(name) : -1;
	}

	/// <summary>The clip playing or last played.</summary>
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	public bool IsPlaying (string name)
	{
		return playing && currentClip != null && currentClip.name == name;
	}

	/// <summary>Plays the clip clipId names, from its start; nothing when anim has no such clip.</summary>
	public void Play ()
	{
		if (anim != null && clipId >= 0 && clipId < anim.clips.Length) Play(anim.clips[clipId]);
	}

	/// <summary>Plays the clip with this name from its start. A name the anim lacks leaves the sprite as
	/// it is, with a warning when the anim has clips at all.</summary>
	public void Play (string name)
	{
		int id = GetClipIdByName(name);
		if (id < 0)
		{
			if (anim != null && anim.clips.Length > 0) Debug.LogWarning("Unable to find clip named '" + name + "' in " + anim.name);
			return;
		}
		Play(anim.clips[id]);
	}

	public void Play (tk2dSpriteAnimationClip clip)
	{
		if (clip == null) return;
		if (anim != null) clipId = Array.IndexOf(anim.clips, clip);
		currentClip = clip;
		clipTime = 0f;
		playing = true;
		ShowFrame(0);
	}

	public void Stop ()
	{
		playing = false;
	}

	void Update ()
	{
		if (!playing || currentClip == null) return;

		clipTime += Time.deltaTime * currentClip.fps;
		int count = currentClip.frames.Length;
		int frame = (int)clipTime;

		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
		{
			if (frame < count)
			{
				ShowFrame(frame);
				return;
			}
			ShowFrame(count - 1);
			playing = false;
		}
		else if (count > 0)
		{
			ShowFrame(frame % count);
		}
	}

	void ShowFrame (int frame)
	{
		if (frame < 0 || frame >= currentClip.frames.Length) return;
		tk2dSpriteAnimationFrame f = currentClip.frames[frame];
		if (f == null) return;
		SwitchCollectionAndSprite(f.spriteCollection != null ? f.spriteCollection : collection, f.spriteId);
	}
}
