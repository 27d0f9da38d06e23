/*
 * Shows victory stars through animator flags. Each StarN method sets its flag true only when Stars
 * is at least N, so a two-star result turns on stars 1 and 2 and leaves star 3 off. The StarN
 * methods are marked as used implicitly, so no call appears in code. Deactivate clears all three
 * flags, and every method skips the animator when none is assigned.
 */
using JetBrains.Annotations;
using Brimedor;
using UnityEngine;

namespace Brimedor
{
    public class VictoryStars : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        public int Stars { get; set; }

        public void PlayStarSound()
        {
            Singleton<Sound>.Instance.PlayStar(Stars);
        }

        [UsedImplicitly]
        public void Star1()
        {
            if (animator)
            {
                animator.SetBool("Star1", Stars >= 1);
            }
        }

        [UsedImplicitly]
        public void Star2()
        {
            if (animator)
            {
                animator.SetBool("Star2", Stars >= 2);
            }
        }

        [UsedImplicitly]
        public void Star3()
        {
            if (animator)
            {
                animator.SetBool("Star3", Stars >= 3);
            }
        }
        
        public void Deactivate()
        {
            if (animator)
            {
                animator.SetBool("Star1", false);
                animator.SetBool("Star2", false);
                animator.SetBool("Star3", false);
            }
        }
    }
}
