/*
 * On Awake, picks one sprite from m_SpriteList through the shared LehmerRandom instance and
 * assigns it to this GameObject's SpriteRenderer. The list must hold at least one sprite.
 */
namespace DorreMex.Collision
{
    using System.Collections.Generic;
    
    using UnityEngine;
    using DorreMex.Framework.Math;

    public class SetRandomSprite : MonoBehaviour 
    {
        public List<Sprite> m_SpriteList;

        public void Awake()
        {
            int randomSprite = LehmerRandom.GlobalInstance.Range(0, m_SpriteList.Count);
            GetComponent<SpriteRenderer>().sprite = m_SpriteList[randomSprite];
        }
    }
}
