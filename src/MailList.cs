using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the mail ids and display entries for one category. Entries themselves are looked up by id
/// in controller.mailsById.
/// </summary>
public class MailList
{
    public Action<AbstractMailEntry,bool> mailAdded;
    public Action<AbstractMailEntry> mailRemoved;
    public Action<AbstractMailEntry> mailUpdate;
    public MailController controller;

    /// <summary>
    /// Every id added for this list, including mails hidden by the language filter. LoadedCount and
    /// FilterMailList read this list.
    /// </summary>
    private List<long> _mailIDs = new List<long>();
    /// <summary>
    /// Only entries whose LanguageMatch() is true, sorted newest time first. Used for display and
    /// for next/previous navigation.
    /// </summary>
    private List<AbstractMailEntry> entryList = new List<AbstractMailEntry>();
    private long _lowMailId;
    private bool initailized = false;
    private int _unReadCount = 0;
    const int MAIL_STORAGE_TIME = 36000;
    const string MAIL_STORAGE_TIME_KEY = "mail_storage_time";



    public MailList(MailCategory type)
    {
        this.MailCategory = type;
    }
    public MailList(MailCategory type,MailController controller, MailAPI api)
    {
        this.MailCategory = type;
        this.controller = controller;
        this.MailAPI = api;
    }
    public MailAPI MailAPI
    {
        get;
        set;
    }

    public MailCategory MailCategory
    {
        get;
        private set;   
    }
    public int LoadedCount
    {
        get
        {
            return _mailIDs.Count;
        }
    }

    public int TotalCount
    {
        get
        {
            return LoadedCount;
        }
    }
    
    public long LowerMailId
    {
        get
        {
            return _lowMailId;
        }
        set
        {
            _lowMailId = value;
        }
    }

    /// <summary>
    /// The Favorite list is cleared and reloaded on every call. Other categories load only on the
    /// first call and later calls just invoke initCallBack, so it must be non-null then.
    /// </summary>
    public void Init(System.Action initCallBack)
    {
        if (MailCategory == MailCategory.Favorite)
        {
            _mailIDs.Clear();
            entryList.Clear();
            _lowMailId = 0;
            GetMoreFavMail(initCallBack,true);
        }
        else
        {
            if (!initailized)
            {
                _mailIDs.Clear();
                entryList.Clear();
                _lowMailId = 0;
                GetMoreMail(initCallBack, true);
                initailized = true;
            }
            else
            {
                initCallBack.Invoke();
            }
        }
    }

    /// <summary>
    /// An id that is not in the list also returns 0, the same as the first index.
    /// </summary>
    public int GetMailIndex(long mailID)
    {
        for (int i = 0; i < _mailIDs.Count; ++i)
        {
            if (_mailIDs[i] == mailID)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// A duplicate id only re-sorts the entries: no count change and no event. A new id is always
    /// tracked, but it only becomes visible if its language matches.
    /// </summary>
    public void AddMailID(long mailID,bool fromLoad)
    {
        if (_mailIDs.Contains(mailID))
        {
            entryList.Sort((x, y) => (int)(y.timeAsInt - x.timeAsInt));
            return;
        }
        _mailIDs.Add(mailID);
        _mailIDs.Sort((x, y) => -(int)(x - y));

        AbstractMailEntry entry = GetMailByID(mailID);
        if (entry.LanguageMatch())
        {
            entryList.Add(entry);
        }
        
        entryList.Sort((x, y) => (int)(y.timeAsInt - x.timeAsInt));

        // Mails that arrive during a load are not counted as unread here.
        if (!fromLoad && !entry.isRead)
        {
            UnReadCount++;
        }

        if(mailAdded != null)
        {
            mailAdded(controller.mailsById[mailID],fromLoad);
        }
    }

    /// <summary>
    /// Same as AddMailID, except that a non-load add counts as unread without checking isRead.
    /// </summary>
    public void AddMailEntry(AbstractMailEntry entry,bool fromLoad)
    {
        if (_mailIDs.Contains(entry.mailID))
        {
            entryList.Sort((x, y) => (int)(y.timeAsInt - x.timeAsInt));
            return;
        }
        _mailIDs.Add(entry.mailID);
        _mailIDs.Sort((x, y) => -(int)(x - y));

        if(GetMailByID(entry.mailID).LanguageMatch())
            entryList.Add(GetMailByID(entry.mailID));

        entryList.Sort((x,y)=> (int)(y.timeAsInt - x.timeAsInt));

        if (!fromLoad)
        {
            UnReadCount++;
        }
        
        if(mailAdded != null)
        {
            mailAdded(entry,fromLoad);
        }
    }

    /// <summary>
    /// Unknown ids are ignored. mailRemoved is raised with null rather than with the removed entry.
    /// </summary>
    public void RemoveMail(long mailID,bool sendEvent=true)
    {
        if (!_mailIDs.Contains(mailID))
        {
            return;
        }
        _mailIDs.Remove(mailID);
        AbstractMailEntry entry=GetMailByID(mailID);
        if(!entry.isRead)
        {
            UnReadCount--;
        }
        entryList.Remove(entry);
        if(mailRemoved!=null&&sendEvent)
        {
            mailRemoved(null);
        }
    }

    public void UpdateMailEntry(AbstractMailEntry entry)
    {
        if (mailUpdate != null)
        {
            mailUpdate(entry);
        }
    }

    public AbstractMailEntry GetMailByID(long mailID)
    {
        AbstractMailEntry mail = controller.mailsById[mailID];
        return mail;
    }

    public void GetMailByIndex(int index, Action<AbstractMailEntry> callback)
    {
        if (index >= LoadedCount || index < 0 || callback==null)
        {
            return;
        }

        if (_mailIDs.Count > index)
        {
            callback(this.controller.mailsById[_mailIDs[index]]);
        }
        else
        {
            GetMoreMail();
            GetMailByIndex(index, callback);
        }
    }

    /// <summary>
    /// Navigation follows the filtered, time-sorted entry list. Returns null at the end or when
    /// current is not in it.
    /// </summary>
    public AbstractMailEntry GetNextMail(AbstractMailEntry current)
    {
        List<AbstractMailEntry> mailList = GetMail();
        if (mailList.Contains(current))
        {
            int index = mailList.IndexOf(current);
            if (index < mailList.Count - 1)
            {
                return mailList[index + 1];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public AbstractMailEntry GetPreMail(AbstractMailEntry current)
    {
        List<AbstractMailEntry> mailList = GetMail();
        if (mailList.Contains(current))
        {
            int index = mailList.IndexOf(current);
            if (index > 0)
            {
                return mailList[index - 1];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public List<AbstractMailEntry> GetMail()
    {
        return entryList;
    }

    //只返回过滤过的数据，用作搜索布
    public List<AbstractMailEntry> FilterMailList(string senderName)
    {
        List<AbstractMailEntry> listMail = new List<AbstractMailEntry>();
        foreach(var id in _mailIDs)
        {
           AbstractMailEntry entry =  GetMailByID(id);
            if(entry.sender.Contains(senderName))
            {
                listMail.Add(entry);
            }
        }
        return listMail;
    }

    /// <summary>
    /// Only asks the server for more while fewer than controller.FullCount() mails are loaded.
    /// Otherwise the callback still runs, so the caller is not left waiting.
    /// </summary>
    public void GetMoreMail(System.Action initCallBack = null,bool blockScene = true,bool warningfull = true)
    {
        if (_mailIDs.Count < controller.FullCount())
        {
            controller.LoadMailList(this.MailCategory, _lowMailId, initCallBack, blockScene);
        }
        else
        {
            if (warningfull)
            {
                controller.ShowFullWarning();
            }

            if (initCallBack != null)
            {
                initCallBack();
            }
        }
    }

    public void GetMoreFavMail(System.Action initCallBack = null,bool blockScene = true )
    {
        controller.LoadFavMailList(_lowMailId, initCallBack, blockScene);
    }

    /// <summary>
    /// Uses the configured storage time, falling back to 36000 when the key is absent.
    /// </summary>
    private int MailStorageTime()
    {
        if (ConfigManager.inst.DB_GameConfig.GetData(MAIL_STORAGE_TIME_KEY) != null)
            return (int)ConfigManager.inst.DB_GameConfig.GetData(MAIL_STORAGE_TIME_KEY).Value;
        return MAIL_STORAGE_TIME;
    }
    #region publicAPI


    public int GetUnreadedCount()
    {
        return _unReadCount;
    }
    /// <summary>
    /// Drops the event handlers only. Loaded ids and entries stay.
    /// </summary>
    public void Clear()
    {
        mailAdded = null;
        mailRemoved = null;
        mailUpdate = null;
    }
    public int UnReadCount 
    {
        get
        {
            return this._unReadCount;
        }
        set
        {
            this._unReadCount = value;
        }
    }

    #endregion

    /// <summary>
    /// Passing null to mailUpdate signals that the whole list changed.
    /// </summary>
    public void Sort()
    {
        entryList.Sort((x, y) => (int)(y.timeAsInt - x.timeAsInt));
        if (mailUpdate != null)
        {
            mailUpdate(null);
        }
    }
}
