/*
 * Plain containers for one frame of battle data: a frame id plus lists of per-side morale,
 * per-unit stats and actions, where each action can carry per-unit details with untyped values.
 */
using System.Collections.Generic;

/// <summary>
/// 帧数据， 用于接收和分发服务器数据, 以及当前帧前后5s的表现
/// </summary>
public class FrameData
{
    public int frame_id = 0; //帧ID
    public List<FrameSideInfo> troop_infos = new List<FrameSideInfo>(); //两方的信息，主要是整体士气变化
    public List<FrameUnitInfo> unit_infos = new List<FrameUnitInfo>(); //单元的信息，主要是hp变化

    //行为列表，主要当前客户端需要播放的动作
    public List<FrameActionInfo> actions = new List<FrameActionInfo>(); 

    public FrameData()
    {

    }

    /// <summary>
    /// Resets the frame for reuse and keeps the same list instances instead of allocating new ones.
    /// </summary>
    public void Clear()
    {
        frame_id = 0;
        troop_infos.Clear();
        unit_infos.Clear();
        actions.Clear();
    }
}

/// <summary>
/// 两方的信息，主要是整体士气变化
/// </summary>
public class FrameSideInfo
{
    public int troop_id;
    public float morale;
}

/// <summary>
/// 单位的状态
/// </summary>
public class FrameUnitInfo
{
    public int id;
    public int side;
    public int group;
    public int troop_id;
    public float wu;
    public float zhi;
    public float wu_atk;
    public float wu_dfs;
    public float zhi_atk;
    public float zhi_dfs;
    public float cur_hp;
    public float max_hp;
    public float extra_hp;
}

/// <summary>
/// 行为的状态
/// </summary>
public class FrameActionInfo
{
    public int id;
    public int unit_id;
    public int action_type;
    public double value1;
    public double value2;
    /// <summary>
    /// Not initialised here, so it is null until filled in, unlike the lists on FrameData.
    /// </summary>
    public List<FrameActionDetail> details;
}

/// <summary>
/// 行为的详情
/// </summary>
public class FrameActionDetail
{
    public int unit_id;
    public List<object> values;
}
