using UnityEngine;
using Module.Log;
using Games.GlobalDefine;
using StoryEntity = GCGame.TableData.TableData_StoryTable;

namespace Games
{
    enum EMailType
    {        
        EMT_USER_NORMAL  = 1, //个人邮件		
        EMT_ARMYGROUP_ACTIVE      = 2, //军团活动报名邮件 	!! 活动模块中定义
        EMT_ARMYGROUP_CANCEL      = 3, //军团活动取消报名 	!! 
        EMT_ARMYGROUP_START      = 4, //军团活动开始 	!! 
        EMT_ARMYGROUP_FINISH      = 5, //军团活动结束 	!! 
        EMT_ARMYGROUP_NORMAL      = 11, //军团普通邮件	

        EMT_ACTIVITY_ACTIVE      = 6,  //玩家参加邮件
        EMT_ACTIVITY_AWARD      = 7,  //玩家排名邮件
        EMT_ACTIVITY_RESULT      = 8,  //玩家结算邮件

        EMT_PVP_ANS         =12, //挑战邮件回39
        EMT_PVP_REQ         =13, //挑战邮件告知玩家 40
        EMT_Fief_Uploaded   =14, //领地大战客户端

        EMT_GroupPurchase = 15,

        EMT_MAIL_GIFT         =16, //邮件中心

        EMT_Campaign_Level     = 17, //序列到达 21

        EMT_ARMYGORUP_UPLOADED    =18, //军团邮件客户端

        EMT_Arena       = 19,//竞技场
        EMT_FIEF_BATTLE = 20,//领地战 

        EMT_CAMP_WAR      = 21,//阵营战		 44	
        EMT_NogIA        =22,//国战			 45

        EMT_HEART_BEAT=23,//服务器检测心跳

        EMT_LandResult = 25,  //领地结算邮件
        EMT_Fief_Recieve_Profit = 26,//领地角色未上线自动领取结算
        EMT_Guild_Envelope_Expire = 27, //公会红包过期
        EMT_Guild_attack_cron = 28, //剿匪通报结束
        EMT_Guild_HEART_BEAT = 29,//心跳
    }

    public enum EMAIL_ATTACH_FLAG
    {
        EMAIL_ATTACH_FLAG_NONE = 0,                         // nothing at all

        EMAIL_ATTACH_FLAG_TEXT = (1 << 0),                  // can a text be written to this email

        EMAIL_ATTACH_FLAG_MONEY = (1 << 1),                 // is there money attached

        EMAIL_ATTACH_FLAG_ITEM = (1 << 2),                  // are there items attached

        EMAIL_ATTACH_FLAG_COD = (1 << 3),                   // is cash on delivery

        EMAIL_ATTACH_FLAG_GM_RECORDED = (1 << 4),
        EMAIL_ATTACH_FLAG_AUCTION_RECORDED = (1 << 5),      // auction removal string
        EMAIL_ATTACH_FLAG_CHECK_READ = (1 << 6),            // check-to-read email
        EMAIL_ATTACH_FLAG_CURRENCY = (1 << 7),              // is currency attached
        EMAIL_ATTACH_FLAG_ITEM_DELETED = (1 << 8)
    }
}
