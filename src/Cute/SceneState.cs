// ------------------------------------------
// MonoBehaviourState
// for Unity 3D
// ------------------------------------------

using UnityEngine;
using System;

namespace Cute
{
    /// <summary>
    /// Drives states made of the StateBase components on its own object, picking them by type name.
    /// Update runs one delegate per frame. StateInitialize runs first and calls ChangeState. On the
    /// next frame StateChange exits the previous state and enters the new one. From then on
    /// StateUpdate calls Exec on the active state every frame.
    /// </summary>
    public class SceneState : MonoBehaviour
    {
        //State選択文字（Stateクラス名で指定する）
        public string[] StateTypes;

        //一個前のState
        public string BeforeState;
        //現在のState
        public string ActiveState;

        //現在のState
        private Action currentState = null;

        /// <summary>
        /// Filled once in Awake, so StateBase components added later are never driven.
        /// </summary>
        private StateBase[] arrayStateBase;

        void Awake()
        {
            //ステートを取得する
            arrayStateBase = gameObject.GetComponents<StateBase>();

            //ステートを無効化しておく
            int count = arrayStateBase.Length;
            for( int i = 0; i < count; ++i ){
                // Every state starts disabled, and only StateChange enables the one being entered.
                arrayStateBase[i].enabled = false;
            }

        }

        // Use this for initialization
        void Start()
        {
            //一番最初のinitializeをさせる
            if (currentState == null)
            {
                // A ChangeState call made before Start keeps its pending StateChange instead of
                // being overwritten here.
                currentState = StateInitialize;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // No state delegate runs until either system is registered in Toolbox, so a pending
            // change waits until then.
            if (Toolbox.BootSystem == null && Toolbox.BootNetwork == null)
            {
                return;// システム系が遅延も初期化できない場合はスルー
            }

            //現在のステートのアップデートを探す
            if (currentState != null)
            {
                this.currentState();
            }
        }

        //
        //ステート管理
        //

        //
        //初期化
        //

        void StateInitialize()
        {
            ChangeState(ActiveState);
        }

        //
        //主処理
        //

        void StateUpdate()
        {
            int count = arrayStateBase.Length;

            for (int i = 0; i < count; ++i){
                // GetType().ToString() gives the namespace-qualified name, so a class Foo in
                // namespace Bar matches only "Bar.Foo". Every component whose type has that exact
                // name runs.
                if (arrayStateBase[i].GetType().ToString().Equals(ActiveState)){
                    arrayStateBase[i].Exec();
                }
            }
        }

        //
        //Stateの切り替え時に必要な処理を行う
        //

        void StateChange()
        {
            int count = arrayStateBase.Length;

            for (int i = 0; i < count; ++i)
            {
                if (arrayStateBase[i].GetType().ToString().Equals(BeforeState))
                {
                    arrayStateBase[i].Exit(ActiveState);
                    arrayStateBase[i].enabled = false;
                }
            }

            for (int i = 0; i < count; ++i)
            {
                if (arrayStateBase[i].GetType().ToString().Equals(ActiveState))
                {
                    arrayStateBase[i].enabled = true;
                    arrayStateBase[i].Enter(BeforeState);
                }
            }

            currentState = StateUpdate;
        }

        //
        //ステートを変更する
        //	
        public void ChangeState(string strNext)
        {
            //前のステート取得
            BeforeState = ActiveState;

            ActiveState = strNext;

            // The Exit and Enter calls happen on the next Update, not here.
            currentState = StateChange;
        }

        //
        //他シーンへの移動
        //
        public void ChangeScene(string scene_name)
        {
            int count = arrayStateBase.Length;

            for (int i = 0; i < count; ++i)
            {
                if (arrayStateBase[i].GetType().ToString().Equals(ActiveState))
                {
                    // The active state is exited with an empty next-state name before the scene
                    // manager takes over.
                    arrayStateBase[i].Exit("");
                    arrayStateBase[i].enabled = false;
                }
            }

            Toolbox.SceneManager.ChangeScene(scene_name);
        }

        //
        //現在のステートを放棄する
        //
        public void FinishState()
        {
            int count = arrayStateBase.Length;

            for (int i = 0; i < count; ++i)
            {
                if (arrayStateBase[i].GetType().ToString().Equals(ActiveState))
                {
                    arrayStateBase[i].Exit("");
                    arrayStateBase[i].enabled = false;
                }
            }

            // With no delegate, Update does nothing until ChangeState schedules a new state.
            currentState = null;
        }
    }

}
