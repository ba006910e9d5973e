// Stand-in for Feel (namespace MoreMountains.Feedbacks): feedback players and their feedbacks keep their settings; playing them
// draws, shakes and sounds nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        public virtual void PlayFeedbacks() => PlayFeedbacks(transform.position);

        /// <summary>
        /// The body is empty in this stub, so a plain MMFeedbacks plays nothing. In Feel,
        /// MMFeedbacks plays each of its feedbacks at the given position.
        /// </summary>
        public virtual void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1.0f, bool forceRevert = false) { }

        public virtual void StopFeedbacks() { }
    }

    public class MMF_Player : MMFeedbacks
    {
        [SerializeReference] public List<MMF_Feedback> FeedbacksList = new List<MMF_Feedback>();

        /// <summary>The first feedback of that type in the list.</summary>
        public T GetFeedbackOfType<T>() where T : MMF_Feedback => FeedbacksList.OfType<T>().FirstOrDefault();

        public override void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1.0f, bool forceRevert = false)
        {
            foreach (var f in FeedbacksList.ToList())
                if (f != null && f.Active) f.Play(position, feedbacksIntensity);
        }

        public override void StopFeedbacks()
        {
            foreach (var f in FeedbacksList.ToList())
                if (f != null && f.Active) f.Stop(transform.position);
        }
    }

    [Serializable]
    public class MMF_Feedback
    {
        public bool Active = true;
        public string Label = "";

        public virtual void Play(Vector3 position, float feedbacksIntensity = 1.0f) { }

        public virtual void Stop(Vector3 position, float feedbacksIntensity = 1.0f) { }
    }

    [Serializable]
    public class MMF_Flash : MMF_Feedback { }

    [Serializable]
    public class MMF_SpriteRenderer : MMF_Feedback
    {
        public SpriteRenderer BoundSpriteRenderer;
    }
}
