/*
 * Saves and loads the player's UserData as indented JSON, XOR-ed char by char with strReKey, in a
 * file under Application.persistentDataPath. ReadJson falls back to GetInitUserData when there is
 * no file or when the stored strUId is not this device's ID. The other methods edit
 * HippieManager.Instance.m_tUserData in place, and SaveJson then writes it out.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class SaveData 
{
   
    private string strReKey = "KEY_PLACEHOLDER";

    private string JsonPath()
    {
        return Application.persistentDataPath + "/S18.txt";
    }
    //=====================================================================
    public void SaveJson()
    {
        if (!File.Exists(JsonPath()))
        {
           // File.Create returns an open stream, so disposing it releases the file for
           // WriteAllText.
           File.Create(JsonPath()).Dispose();
        }
        Debug.Log(JsonPath());
        string strJson = JsonUtility.ToJson(HippieManager.Instance.m_tUserData, true);
        //对数据加密
        strJson = StrEncryption(strJson, strReKey);


        
        Debug.Log("开始保存" + strJson);
        File.WriteAllText(JsonPath(), strJson);
        Debug.Log("保存成功");
    }

    public UserData ReadJson()
    {
        
        if (File.Exists(JsonPath()))
        {
            string str = File.ReadAllText(JsonPath());
            // The XOR is its own inverse, so applying the same key restores the JSON.
            str = ReStrEncryption(str, strReKey);
            UserData oData = JsonUtility.FromJson<UserData>(str);
            // A save copied from another device is dropped and replaced by fresh defaults.
            if (oData.strUId != SystemInfo.deviceUniqueIdentifier)
            {
                return GetInitUserData();
            }
            return oData;
        }
        else
        {
            return GetInitUserData();

        }
        
    }

    public UserData GetInitUserData()
    {
        UserData tUserData = new UserData();
        tUserData.strUId            = SystemInfo.deviceUniqueIdentifier;
        tUserData.bNew              = true;
        tUserData.nNextUid          = 0;
        tUserData.nLv               = 1;
        tUserData.nGold             = 100;
        tUserData.nWinningStreak    = 0;
        tUserData.vTask             = new List<int>();
        // One task counter per boss ID.
        for (int i = 0; i < HippieManager.Instance.m_pConfigManage.m_vBossID.Length; i++)
        {
            tUserData.vTask.Add(0);
        }
        tUserData.nADTime           = HippieManager.Instance.m_pConfigManage.GetTime(true);
        tUserData.nProfitTime       = tUserData.nADTime;        //第一次登录的时候奖励时间与广告时间一致，不计算预结算
        tUserData.nADCount          = 50;
        tUserData.vHeroData         = new List<SaveHeroData>();
        tUserData.vBossData         = new List<SaveHeroData>();
        tUserData.vCurHeroID        = new List<int>();
        tUserData.vMaterialCount    = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tUserData.vMaterialCount.Add(0);
        }
        // Eight lineup slots, where 0 marks an empty one.
        for (int i = 0; i < 8; i++)
        {
            tUserData.vCurHeroID.Add(0);
        }
        // The six starting heroes get uids 1 to 6 and fill lineup slots 0 to 5; slots 6 and 7 stay
        // 0, and nNextUid ends at 6.
        int[] vID = { 1, 42, 17, 24, 64, 65 };
        for (int i = 0; i < vID.Length; i++)
        {
            tUserData.nNextUid++;
            // Passing nLv 1 keeps GetSaveHeroData from reading m_tUserData.nLv here.
            tUserData.vHeroData.Add(GetSaveHeroData(vID[i], 1, 1, tUserData.nNextUid));
            tUserData.vCurHeroID[i] = tUserData.nNextUid;
        }
        for (int i = 0; i < 1; i++)
        {
            // int Random.Range excludes its max, so the boss nId is 1 to 10.
            tUserData.vBossData.Add(GetSaveHeroData(Random.Range(1, 11), 1, 1,0));
        }

        return tUserData;
    }

    private SaveHeroData GetSaveHeroData(int nId , int nLv, int nClass, int nUid = 0)
    {
        if (nId == 0)
        {
            // nId 0 means a random hero from 1 to 9.
            nId = Random.Range(1, 10);

        }
        if (nLv == 0)
        {
            // nLv 0 means a random level up to nine below the player's: at level 5, Range(-4, 6)
            // gives -4 to 5, which the clamp turns into 1 to 5.
            nLv = Random.Range(HippieManager.Instance.m_tUserData.nLv-9, HippieManager.Instance.m_tUserData.nLv+1);
            if (nLv < 1 ) {  nLv = 1; }
        }
        SaveHeroData tHeroData      = new SaveHeroData();
        tHeroData.nUid              = nUid;
        tHeroData.nId               = nId;
        tHeroData.nLv               = nLv;
        tHeroData.nClass            = nClass;
        // Float Random.Range includes both ends, so each factor lies from 0.8 to 1.2.
        tHeroData.fRan1             = Random.Range(0.8f, 1.2f);
        tHeroData.fRan2             = Random.Range(0.8f, 1.2f);
        return tHeroData;
    }

    public SaveHeroData AddHeroData(int nId, int nLv, int nClass = 1)
    {
        SaveHeroData tHeroData      = GetSaveHeroData(nId, nLv, nClass, HippieManager.Instance.GetNextUid());
        HippieManager.Instance.m_tUserData.vHeroData.Add(tHeroData);
        return tHeroData;
    }
    //增加道具数量
    public void AddMaterialCount(int nId, int nCount)
    {
        // nId is 1-based, so with the five default slots the valid ids are 1 to 5.
        HippieManager.Instance.m_tUserData.vMaterialCount[nId - 1] += nCount;     
    }

    /// <summary>
    /// Removes the first hero with that uid and does nothing if none matches.
    /// </summary>
    public void UnAddHeroData(int nUid)
    {
        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            if (HippieManager.Instance.m_tUserData.vHeroData[i].nUid == nUid)
            {
                HippieManager.Instance.m_tUserData.vHeroData.RemoveAt(i);
                break;
            }
                
        }
    }

    public void UnAddMaterialCount(int nId, int nCount)
    {
        // Subtracts only when enough is held, so counts never go below 0; otherwise the call
        // changes nothing.
        if (HippieManager.Instance.m_tUserData.vMaterialCount[nId - 1] >= nCount)
        {
            HippieManager.Instance.m_tUserData.vMaterialCount[nId - 1] -= nCount;
        }
            
    }

    public void UpdateBossData()
    {
        // Replaces the boss list with one new random boss.
        HippieManager.Instance.m_tUserData.vBossData.Clear();
        for (int i = 0; i < 1; i++)
        {
            HippieManager.Instance.m_tUserData.vBossData.Add(GetSaveHeroData(Random.Range(1, 11), 1,1,0));
        }
    }

    public List<int> GetInitEFFECTLV()
    {
        List<int> eList = new List<int>();
        return eList;
    }

    /// <summary>
    /// 先转换为字符数组的目的是为了保证解密后字符串的一致性，防止解密后生成的中文序列产生混乱
    /// </summary>
    /// <param name="conten">待加/解密字符串</param>
    /// <param name="ckey">密钥字符串</param>
    public string StrEncryption(string conten, string ckey)
    {
        char[] cconRE = conten.ToCharArray();
        char[] ckeyRE = ckey.ToCharArray();

        for (int i = 0; i < cconRE.Length; i++)
        {
            // Each char is XOR-ed with the key char at i mod key length: with a 4-char key, char 5
            // uses key char 1.
            cconRE[i] = (char)(cconRE[i] ^ ckeyRE[i % ckeyRE.Length]);
        }
        return new string(cconRE);
    }
    public string ReStrEncryption(string conten, string ckey)
    {
        char[] cconRE = conten.ToCharArray();
        char[] ckeyRE = ckey.ToCharArray();

        for (int i = 0; i < cconRE.Length; i++)
        {
            // This is the same XOR as StrEncryption, so either method undoes the other.
            cconRE[i] = (char)(cconRE[i] ^ ckeyRE[i % ckeyRE.Length]);
        }
        return new string(cconRE);
    }
}
