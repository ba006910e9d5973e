/*
 * Base class for timed statuses: it reads duration, buffer, immunity and refresh settings from its
 * StatusData and tracks only whether it is active. Start sets the active flag and End clears it.
 * The other lifecycle hooks are empty so subclasses can override them, and overrides of Start and
 * End must call the base for IsActive to change.
 */
using System;
using UnityEngine;

public class Status
{
   private static readonly int _statusTypeCount = Enum.GetValues(typeof(StatusType)).Length;

   protected StatusData _data;
   protected MonoBehaviour _owner;
   protected bool _isActive;

   public static int TypeCount { get { return _statusTypeCount; } }
   public StatusData Data { get { return _data; } }
   protected float Duration { get { return _data.Duration; } }
   protected float BufferTime { get { return _data.BufferTime; } }
   protected float ImmunityTime { get { return _data.ImmunityTime; } }
   public bool IsRefreshable { get { return _data.IsRefreshable; } }
   public bool IsActive { get { return _isActive; } }

   public virtual void Start()
   {
      Debug.Log("Status Started");
      _isActive = true;
   }

   public virtual void Reset()
   { }

   public virtual void Update()
   { }

   public virtual void Upgrade()
   { }

   public virtual void Refresh()
   { }

   public virtual void End()
   {
      _isActive = false;
   }
}
