/*
 * Caches drawable sprite geometry per owner object. Each key gets one SpriteListCache, which holds
 * SpriteBatch entries; each entry starts at a sprite and owns an AlsBatcher holding its geometry.
 * Entries are added on demand, and when removed their hardware buffers are released.
 */
using System.Collections.Generic;
using MonoAndroidApplication1.Renderer.Android;
using Syriren.Renderer.Android;
using Android.Opengl;
using Android.Util;

namespace MonoAndroidApplication1.AndroidOS
{	
	internal class SpriteBatchCache
	{
		public IEnumerable<SpriteBatch> FindBatches(object key)
		{
			// Keys compare by reference because both sides are typed object, so an equal but
			// distinct key isn't found; an unknown key gives null, not an empty sequence.
			var re = _theCache.Find(x => x.Key == key);
			if (re != null)
			{
				return re.Batches;
			}
			else
			{
				return null;
			}
		}
		
		private SpriteListCache FindSpriteList(object key)
		{
			return _theCache.Find(x => x.Key == key);
		}
		
		public void RemoveSpriteList(object key)
		{
			var sps = FindSpriteList(key);
			if (sps != null)
			{
				sps.Release();
				
				this._theCache.RemoveAll(x => x.Key == key);
			}
			
		}
		
		List<SpriteListCache> _theCache = new List<SpriteListCache>();
		
		
		/// <summary>
		/// Returns the existing entry for the key when there is one, so repeated calls never create
		/// duplicates.
		/// </summary>
		public SpriteListCache AddSpriteList(object keyobject)
		{
			var newSpr = FindSpriteList(keyobject);
			
			if (newSpr == null)
			{
				newSpr = new SpriteListCache{Key = keyobject};
				this._theCache.Add(newSpr);
			}
			
			return newSpr;
			
		}
		
		
		
	}
	
	internal class SpriteListCache
	{
		public object Key;
		public List<SpriteBatch> Batches = new List<SpriteBatch>();
		
		/// <summary>
		/// Appends a new batch that begins at starter and returns its empty geometry for the caller
		/// to fill.
		/// </summary>
		public MonoAndroidApplication1.Renderer.Android.AlsBatcher StartNextBatch(Sprite2D starter)
		{
			
			
			var newbatch = new SpriteBatch(starter);
			
			Batches.Add(newbatch);
			return newbatch.Geometry;
		}
		
		/// <summary>
		/// Frees the hardware buffers of every batch but leaves the Batches list itself unchanged.
		/// </summary>
		public void Release()
		{
			foreach (var batch in Batches)
			{
				batch.Geometry.freeHardwareBuffers();
			}
		}
		
		
	}
	
	internal class SpriteBatch
	{
		public Sprite2D StartSprite;
		public MonoAndroidApplication1.Renderer.Android.AlsBatcher Geometry = new MonoAndroidApplication1.Renderer.Android.AlsBatcher();
		
		public SpriteBatch(Sprite2D starter)
		{
			StartSprite = starter;
		}
	}
}
