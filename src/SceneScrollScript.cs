/*
 * Scrolls a set of transforms along one axis in response to touch or mouse drags, clamped to a
 * range set by the content size against a 750x1334 reference. UICamera drag and press events start
 * and stop a drag. While dragging, Update moves by the finger delta and records per-frame deltas;
 * after release, their average becomes momentum that decays. Every move goes through the position
 * setter, which offsets each dragged transform by its speed factor and reports the edge state
 * through onMoving and onMoved. SetPosition jumps at once, while ScrollPoistion eases to the
 * target with a spring.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SceneScrollScript : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }
    public enum Pivot{
       Top,
       Left,
       Center,
       Right,
       Bottom
    }
        
    /// <summary>
    /// Edge states passed to onMoved; PosTop and PosButtom share the values of PosLeft and
    /// PosRight, and vertical scrolling reports PosLeft and PosRight.
    /// </summary>
    public const int PosLeft=-1;
    public const int PosMidle= 0;
    public const int PosRight=1;
    public const int PosTop=-1;
    public const int PosButtom=1;
    public delegate void OnMoved(int intPosState);
    public OnMoved onMoved;
    public System.Action onMoving;

    public int intW;
    public int intH;
    public bool smoothDragStart = true;
    public Pivot pivot = Pivot.Center;
    
    public Movement moveMent = Movement.Horizontal;
    public Transform[] dragTrans = new Transform[0];
    public float[] dragObjSpeeds = new float[0];
    public float momentumAmount =4f;
    public float reduceStrength=2f;//减速度

    bool mDragStarted;
    bool m_pressOther = false;
    bool m_isDraging = false;
    bool m_isCanDrag = false;
    /// <summary>
    /// Number of deltas enqueued, capped at m_intSampleCount; once the cap is reached, each new
    /// sample evicts the oldest.
    /// </summary>
    int m_intSampleIndex = 0;
    int m_intSampleCount = 10;
    Queue<Vector3> m_smaples = new Queue<Vector3>();
    int m_fingerId = -1;
    /// <summary>
    /// Last reported edge state; onMoved fires only when this changes or when m_forcedMoved is set.
    /// </summary>
    int m_intLastPosState = PosMidle;
    float m_deltaTick = 0f;
    /// <summary>
    /// Forces the next OnPositionChange to call onMoved even if the edge state is unchanged.
    /// </summary>
    bool m_forcedMoved = false;
    UIRoot mRoot;

    Vector3 m_position = Vector2.zero;
    Vector3 mMomentum = Vector3.zero;
    Vector2 m_vecStartPos;
    Vector2 m_vecEndPos;
    Vector2 m_lastMousePos;
    /// <summary>
    /// Axis mask applied to finger deltas: (1,0) for horizontal, (0,1) for vertical.
    /// </summary>
    Vector2 m_scale=Vector2.zero;

    SceneScrollSpring m_springPos;

    /// <summary>
    /// Every move passes through here, and an unchanged value fires no callbacks. Each dragTrans
    /// entry is set to value times its matching dragObjSpeeds entry, so dragObjSpeeds needs at
    /// least as many entries as dragTrans.
    /// </summary>
    [LuaInterface.NoToLua]
    public Vector3 position
    {
        get 
        {
            return m_position;
        }
        set
        {
            if(m_position!=value)
            {
                m_position=value;
                for (int i = 0; i < dragTrans.Length; i++)
                {   
                    dragTrans[i].localPosition = value * dragObjSpeeds[i];
                }

                OnPositionChange();
            }
        }
    }

    public void ScrollPoistion(Vector3 pos)
    {
        // Locks the off-axis coordinate to the current one and flattens z, then clamps, so the
        // spring's target is always in range.
        if(Movement.Horizontal==moveMent)
        {
            pos.y=position.y;
            pos.z=0;
        }
        else{
            pos.x=position.x;
            pos.z=0;
        }
        bool isChange=false;
        pos=FilterPos(pos,ref isChange);
        // The spring drives position toward the target; OnSpringEnd forces an onMoved report when
        // it arrives.
        m_springPos=SceneScrollSpring.Begin(this,pos,5);
        m_springPos.ignoreTimeScale = true;
        m_springPos.onFinished=OnSpringEnd;
    }

    public void SetPosition(Vector3 pos)
    {
        if(Movement.Horizontal==moveMent)
        {
            pos.y=position.y;
            pos.z=0;
        }
        else{
            pos.x=position.x;
            pos.z=0;
        }

        // Cancels any spring, drag and momentum so that nothing overrides the jump; m_forcedMoved
        // makes onMoved fire even if the edge state stays the same.
        if(null!=m_springPos)
            m_springPos.enabled=false;
        m_pressOther=false;
        m_isDraging=false;
        mMomentum=Vector3.zero;
        ClearSmaple();
        bool isChange=false;
        m_forcedMoved=true;
        position=FilterPos(pos,ref isChange);  
    }

    public void ResetSize(int intW,int intH)
    {
        this.intW=intW;
        this.intH=intH;
        OnResetSize();
    }

    public void  Drag(Vector3 delta)
    {
        if(null!=m_springPos)
            m_springPos.enabled=false;

        // With smoothDragStart, the first call after a drag starts only re-anchors the finger
        // position and drops this delta, so the content does not jump.
        if(smoothDragStart && !mDragStarted)
        {
            mDragStarted=true;
            mMomentum=Vector3.zero;
            m_lastMousePos=GetFingerPosition();

            return ;
        }
        bool isChange=false;
        position=FilterPos(position+delta,ref isChange);
    }

    void Awake()
    {
        // Sample window is about one second of frames, e.g. 60 at a 1/60 s frame time; a first
        // frame with no time or a slow one keeps the default 10.
        if(0<RealTime.deltaTime)
            m_intSampleCount=Mathf.Max(m_intSampleCount,(int)(1.0f/RealTime.deltaTime));
        OnResetSize();
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);

        if(Movement.Horizontal==moveMent)
            m_scale=new Vector2(1,0);
        else
            m_scale=new Vector2(0,1);
    }

    void Update()
    {
        float deltaTime = RealTime.deltaTime;

        // While dragging, the finger delta since the last move is converted to UI units by
        // pixelSizeAdjustment and masked to the scroll axis.
        if(m_isDraging)
        {
            Vector2 mousePos=GetFingerPosition();
            Vector2 delta=mousePos-m_lastMousePos;
            // Moves of 0.01 pixels or less count as still, and they leave m_lastMousePos
            // unchanged.
            if( 0.010f<delta.magnitude)
            {
                m_lastMousePos=mousePos;
                if (mRoot != null) 
                    delta *= mRoot.pixelSizeAdjustment;
                delta=Vector2.Scale(delta,m_scale);
                Drag(delta);
            }
            else
                delta=Vector2.zero;
            // A sample is recorded every frame, zero when the finger is still, so pausing before
            // release lowers the momentum that GetDelta yields.
            SmapleDelta(delta);
        }
        else if(mMomentum.magnitude>0.1f)
        {
            bool isChange=false;
            // SpringDampen decays mMomentum and returns this frame's offset; once momentum falls
            // to 0.1 or below, m_forcedMoved guarantees a final onMoved report.
            Vector3 movePos=NGUIMath.SpringDampen(ref mMomentum,reduceStrength, deltaTime)+position;                 
            if(0.1f>=mMomentum.magnitude)
                m_forcedMoved=true;
            movePos=FilterPos(movePos,ref isChange);
            position=movePos;
            // When momentum runs into a bound, the position is clamped and any active spring is
            // stopped.
            if(isChange)
            {
               if(null!=m_springPos)
                    m_springPos.enabled=false;
            }

            return ;
        }
    }

    void OnEnable() 
    { 
        // Subscribed only while enabled; OnDisable unsubscribes and clears drag state, so a
        // disabled scroller keeps no momentum.
        UICamera.onDragStart+=OnDragStart;
        UICamera.onDragEnd += OnDragEnd;
        UICamera.onPress += CameraPress;//ios 按下
    }  
    void OnDisable() 
    { 
        UICamera.onDragStart-=OnDragStart;
        UICamera.onDragEnd-= OnDragEnd;
        UICamera.onPress -= CameraPress;//ios 按下

        m_pressOther=false;
        m_isDraging=false;
        mMomentum=Vector3.zero;
        ClearSmaple();

    } 

    void OnDragStart(GameObject obj)
    {
        // A drag needs no press on another control and content larger than the reference size.
        // With several touches, a new drag starts only if none is in progress, and it tracks the
        // fingerId of the most recent touch; mouse input uses id 0.
        if(!m_pressOther && m_isCanDrag)
        {
            bool canDrag=false;
            if(1<Input.touches.Length)
            {
                if(!m_isDraging)
                    canDrag=true;
            }
            else
                canDrag=true;


            if(canDrag)
            {
                ClearSmaple();
                mDragStarted=false;
                m_isDraging=true;
                if(0<Input.touches.Length)
                    m_fingerId=Input.touches[Input.touches.Length-1].fingerId;
                else
                    m_fingerId=0;
                m_lastMousePos=GetFingerPosition();

                mMomentum=Vector3.zero;
            }
        }
    }

    void OnDragEnd(GameObject obj)
    {
        // Takes the fingerId of the last touch in the Ended phase; with the mouse it stays 0,
        // matching the id set in OnDragStart. Only the tracked finger ends the drag, and its
        // samples become momentum.
        int fingerID=0;
        if(0<Input.touches.Length){
            int i=0;
            int count=Input.touches.Length;
            for(;i<count;i++)
            {	
                if(Input.touches[i].phase==TouchPhase.Ended)
                {
                    fingerID=Input.touches[i].fingerId;
                }
            }
        }

        if(m_isDraging && m_fingerId==fingerID)
        {
            m_isDraging=false;
            m_fingerId=-1;
            mMomentum=GetDelta();
        }
    }

    void CameraPress(GameObject obj, bool isPress)
    {
        // Any press stops momentum. Pressing the 2D UI root or an object with a camera counts as
        // background; any other object counts as pressing something else, unless this transform is
        // among its ancestors.
        if(isPress)
        {
            mMomentum=Vector3.zero;

            if(LayerManager.Instance.UIRoot2D == obj || null != obj.GetComponent<Camera>())
                m_pressOther=false;
            else {
                m_pressOther=true;
                Transform parentTrans=obj.transform.parent;
                while(null!=parentTrans)
                {
                    if(parentTrans==transform)
                        m_pressOther=false;
                    parentTrans=parentTrans.parent;                 
                }
            }
        }
        else{
            m_pressOther=false;
        }

        // Pressing another control cancels any drag in progress, so the scroller does not move
        // under it.
        if(m_pressOther && isPress)
        {
            m_isDraging=false;
            mDragStarted=false;
            m_fingerId=-1;
            ClearSmaple();
        }
    }

    /// <summary>
    /// Clamps only the active axis and sets isChange when it does; the flag is never reset here.
    /// Horizontally the start is the lower x bound; vertically the start is the upper y bound and
    /// the end the lower.
    /// </summary>
    Vector3 FilterPos(Vector3 pos,ref bool isChange)
    {
        if(Movement.Horizontal==moveMent)
        {
            if(pos.x<m_vecStartPos.x)
            {
                pos.x=m_vecStartPos.x;
                isChange=true;
            }
            else if(pos.x>m_vecEndPos.x)
            {
                pos.x=m_vecEndPos.x;
                isChange=true;
            }
        }
        else
        {
            if(pos.y>m_vecStartPos.y)
            {
                pos.y=m_vecStartPos.y;
                isChange=true;
            }
            else if(pos.y<m_vecEndPos.y)
            {
                pos.y=m_vecEndPos.y;
                isChange=true;
            }
        }

        return pos;
    }

    void OnSpringEnd()
    {
        m_forcedMoved=true;

        OnPositionChange();
    }

    /// <summary>
    /// An edge counts as reached within 0.1 units of a bound, and the start is checked first.
    /// onMoving fires on every call; onMoved fires only on an edge-state change or a forced report.
    /// </summary>
    void OnPositionChange()
    {
        Vector3 curPos=position;
        int intPosState=PosMidle;

        if(Movement.Horizontal==moveMent)
        {
            if(0.1f>Mathf.Abs(m_vecStartPos.x-curPos.x))
                intPosState=PosLeft;
            else  if(0.1f>Mathf.Abs(m_vecEndPos.x-curPos.x))
                intPosState=PosRight;
        }
        else
        {
            if(0.1f>Mathf.Abs(m_vecStartPos.y-curPos.y))
                intPosState=PosLeft;
            else  if(0.1f>Mathf.Abs(m_vecEndPos.y-curPos.y))
                intPosState=PosRight;
        }
        if(onMoving!=null)
            onMoving();
        if(m_intLastPosState!=intPosState || m_forcedMoved)
        {
            m_forcedMoved=false;
            m_intLastPosState=intPosState;
            if(null!=onMoved)
                onMoved(intPosState);
        }
    }

    /// <summary>
    /// Content larger than the 750x1334 reference can scroll by the overflow. E.g. width 1000,
    /// centre pivot: range -125 to 125; Left: -250 to 0; Right: 0 to 250.
    /// </summary>
    void OnResetSize()
    {
        int fixWidth=750;
        int fixHeight=1334;
        float moveAmount = .5f;
        switch(pivot)
        {
        case Pivot.Left:
        case Pivot.Top:
            moveAmount=1;
            break;
        case Pivot.Right:
        case Pivot.Bottom:
            moveAmount=0;
            break;
        case Pivot.Center:
            moveAmount = 0.5f;
            break;
        }

        if(Movement.Horizontal==moveMent)
        {
            m_vecStartPos=new Vector2(-1*(intW-fixWidth)*moveAmount,0);
            m_vecEndPos=new Vector2((intW-fixWidth)*(1.0f-moveAmount),0);
            m_isCanDrag=(intW>fixWidth);
        }
        else
        {
            // Vertically the start is positive and the end negative, e.g. height 1534 with Center
            // pivot gives start 100 and end -100.
            m_vecStartPos=new Vector2(0,(intH-fixHeight)*moveAmount);
            m_vecEndPos=new Vector2(0,-1.0f*(intH-fixHeight)*(1.0f-moveAmount));
            m_isCanDrag=(intH>fixHeight);
        }
        // If the current position is farther from the end than the whole range spans, it is reset
        // to zero.
        if((m_vecEndPos-m_vecStartPos).magnitude<((Vector3)m_vecEndPos-position).magnitude)
        {
            position = Vector3.zero;
        }
    }

    Vector2 GetFingerPosition()
    {
        Vector3 touchPos=Vector3.zero;

        // Returns the tracked finger's position; if that finger is not among the current touches,
        // the result is zero.
        if(0<Input.touches.Length)
        {
            for(int i=0;i<Input.touches.Length;i++)
            {
                if(m_fingerId == Input.touches[i].fingerId)
                    touchPos=(Vector3)Input.touches[i].position;
            }
        }
        else
            touchPos=Input.mousePosition;
        return touchPos;
    }

    void ClearSmaple()
    {
        m_intSampleIndex=0;
        m_smaples.Clear();
    }

    /// <summary>
    /// Keeps a sliding window of the most recent m_intSampleCount deltas.
    /// </summary>
    void SmapleDelta(Vector3 offset)
    {
        if(m_intSampleIndex<m_intSampleCount)
        {
            m_smaples.Enqueue(offset);
            ++m_intSampleIndex;
        }
        else
        {
            if(0<m_smaples.Count)
                m_smaples.Dequeue();
            m_smaples.Enqueue(offset);
        }
    }

    Vector3 GetDelta()
    {
        Vector3 delta=Vector3.zero;
        // Average speed is the summed deltas divided by sample count times the current frame time,
        // scaled by 0.01*momentumAmount. E.g. 10 samples of 5 units at 0.02 s give 50/0.2 = 250,
        // and times 0.04 that is momentum 10. The queue is emptied.
        float total=m_smaples.Count*RealTime.deltaTime;
        while(0<m_smaples.Count)
        {
            delta+=m_smaples.Dequeue();
        }

        return 0.01f*momentumAmount*delta/total;
    }
}
