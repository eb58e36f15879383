/*
 * Tracks hardware controllers by address and decodes their packets. In THWControllerList, a
 * one-byte packet updates the contact state. 13-byte and 3-byte packets are taken as Vers and Adam
 * controller states; when allowed, they create or replace the controller at that address, and
 * change events are raised. List changes go through SyncRoot. TelreRexHardware holds contact and
 * COM port settings bound to server setting keys.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex;

internal class THWControllerList : List<THWController>
{
    /// <summary>
    /// Last contact byte received; null until a one-byte packet arrives.
    /// </summary>
    public byte? Contacts;

    public DateTime LastContactsTime;

    /// <summary>
    /// Callers hold SyncRoot; returns the first controller with that address, or null.
    /// </summary>
    private THWController findController(byte addr)
    {
        return this.FirstOrDefault(c => c.Addr == addr);
    }

    /// <summary>
    /// C# lock is reentrant, so HWPacketDecode can call AddController while already holding this.
    /// </summary>
    public readonly object SyncRoot = new();

    public event EventHandler<THWController> OnHWChangedCallback;

    public event EventHandler<ContactState> ContactsChanged;

    public event EventHandler ControllerAdded;
    public event EventHandler ControllerRemoved;

    new public void Clear()
    {
        lock (SyncRoot)
        {
            base.Clear();
        }
    }

    /// <summary>
    /// Returns the existing controller for addr whatever its type. A type other than Vers or Adam
    /// returns null and adds nothing. ControllerAdded is raised inside the lock, with the
    /// controller as sender.
    /// </summary>
    public THWController AddController(byte addr, EHWType type)
    {
        THWController controller;
        lock (SyncRoot)
        {
            controller = findController(addr);
            if (controller != null)
                return controller;
            switch (type)
            {
                case EHWType.Vers: controller = new TVers(addr); break;
                case EHWType.Adam: controller = new TAdam(addr); break;
            }

            if (controller != null)
            {
                Add(controller);
                ControllerAdded?.Invoke(controller, System.EventArgs.Empty);
            }
        }

        return controller;
    }

    /// <summary>
    /// Raises no event; HWPacketDecode raises ControllerRemoved itself before calling this.
    /// </summary>
    public bool RemoveController(byte addr)
    {
        bool result = false;
        lock (SyncRoot)
        {
            THWController controller = findController(addr);
            if (controller != null)
            {
                Remove(controller);
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Buf length picks the case: 1 is contacts, 13 is Vers, 3 is Adam, and any other length gives
    /// type None. With add_if_not_exists false, unknown addresses are ignored and a type mismatch
    /// changes nothing.
    /// </summary>
    public void HWPacketDecode(byte[] Buf, byte addr, DateTime time, bool add_if_not_exists)
    {
        bool changed = false;
        // Contact data
        if (Buf.Length == 1)
        {
            // Contact updates bypass the lock and the controller list entirely.
            Contacts = Buf[0];
            LastContactsTime = time;
            ContactsChanged?.Invoke(this, new ContactState { State = Contacts, Timestamp = LastContactsTime });
            return;
        }

        // HW controller data
        THWController controller;
        EHWType type = EHWType.None;
        if (Buf.Length == 13)
            type = EHWType.Vers;
        else if (Buf.Length == 3)
            type = EHWType.Adam;
        lock (SyncRoot)
        {
            controller = findController(addr);
            // For type None, AddController returns null, so nothing is decoded.
            if (controller == null && add_if_not_exists)
                controller = AddController(addr, type);
        }
        if (controller != null)
        {
            // Example: a 3-byte packet for an address holding a Vers controller fails this check,
            // so with add_if_not_exists the Vers controller is replaced by a new Adam one.
            if (controller.Type == type)
            {
                controller.DecodeState(Buf);
                changed = true;
            }
            else if (add_if_not_exists && type != EHWType.None)
            {
                ControllerRemoved?.Invoke(controller, System.EventArgs.Empty);
                RemoveController(addr);
                // An unrecognised length (type None) never reaches this branch, so AddController
                // returns a controller here.
                controller = AddController(addr, type);
                controller.DecodeState(Buf);
                changed = true;
            }
        }

        // Sender is the list, and the argument is the controller that decoded the packet.
        if (changed)
            OnHWChangedCallback?.Invoke(this, controller);
    }
}

public class TelreRexHardware : NotifyObject
{
    #region Hardware

    /// <summary>
    /// Get-only property; values inside change through private setters that go through SetProperty.
    /// </summary>
    [ServerSetting("contacts")] public ContactsProperties Contacts { get; } = new();
    
    public class ContactsProperties : NotifyObject
    {
        private bool _isEnabled;
        
        [ServerSetting("enabled")] public bool IsEnabled
        {
            get => _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }
        
        [ServerSetting("access")] public TelreRexAccess Access { get; } = new();
    }

    public class ComPortProperties : NotifyObject
    {
        private int _type;
        private bool _isEnabled;
        
        [ServerSetting("type")] public int Type
        {
            get=> _type;
            private set => SetProperty(ref _type, value);
        }
        
        [ServerSetting("enabled")] public bool IsEnabled  
        {
            get=> _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }
        
    }
    
    /// <summary>
    /// Sixteen port entries, bound under the "com1" setting key.
    /// </summary>
    [ServerSetting("com1")]
    public ComPortProperties[] Com1 { get; } = ArrayHelper.CreateArray<ComPortProperties>(16);
    #endregion
}
