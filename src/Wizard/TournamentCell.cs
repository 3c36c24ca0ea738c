/*
 * Draws one bracket cell from a TournamentCellData. Setup stores the data and shows the name and
 * emblem. SetupState then chooses the status plate and hides the content of blank or default-loss
 * cells, and SetupLineVisible picks the down or up connector line and its sprite. GetLineSprite
 * decides which line exists: it returns null for terminal cells, so every line step skips them.
 * The controller later calls SetLineEndTransform, then calls UpdateLine whenever cell positions
 * change, to stretch the line from this cell's right connector to its target.
 */
using UnityEngine;

namespace Wizard
{
    // トーナメントのセルクラス.
    public class TournamentCell : MonoBehaviour
    {
        [SerializeField]
        private UITexture _emblemTexture;
        [SerializeField]
        private UILabel _nameLabel;
        
        [SerializeField]
        private GameObject _activePlate;
        [SerializeField]
        private GameObject _winPlate;
        [SerializeField]
        private GameObject _losePlate;
        [SerializeField]
        private GameObject _loseByDefaultPlate;
        [SerializeField]
        private GameObject _championPlate;
        [SerializeField]
        private GameObject _youMark;
        [SerializeField]
        private UISprite _lineDownSprite;
        [SerializeField]
        private UISprite _lineUpSprite;
        [SerializeField]
        private Transform _leftConnectorTransform;
        [SerializeField]
        private Transform _rightConnectorTransform;
        [SerializeField]
        private UILabel _isFinalMatchResetLabel;
        /// <summary>
        /// Point the connector line runs toward. It is set by SetLineEndTransform and read by
        /// UpdateLine, so it has to be assigned before UpdateLine runs on a non-terminal cell.
        /// </summary>
        private Transform _lineEndTransform;
        
        /// <summary>
        /// Sprite names for the connector line, chosen in SetupLineVisible from the cell state and
        /// the pre-extra flag.
        /// </summary>
        private const string DEFAULT_LINE_SPRITE_NAME = "Line_tournament";
        private const string ACTIVE_LINE_SPRITE_NAME = "Line_tournament_active";
        private const string PRE_EXTRA_LINE_SPRITE_NAME = "Line_tournament_Final";
        private const string WIN_PRE_EXTRA_LINE_SPRITE_NAME = "Line_win_tournament_Final";
        private const string WIN_LINE_SPRITE_NAME = "Line_win_tournament";

        public TournamentCellData Data { get; private set; }
        public Transform LeftConnectorTransform { get { return _leftConnectorTransform; } }
        public Transform RightConnectorTransform { get { return _rightConnectorTransform; } }

        /// <summary>
        /// 表示をセットアップ.
        /// </summary>
        /// <param name="data">データ.</param>
        public void Setup(TournamentCellData data)
        {
            Data = data;
            
            // Shown for any non-empty name; SetupState may hide it again for blank or default-loss
            // cells.
            _nameLabel.gameObject.SetActive(data.Name != string.Empty);
            _nameLabel.text = data.Name;
            
            // Visibility depends only on a positive emblem id, but the texture is loaded whatever
            // the id is.
            _emblemTexture.gameObject.SetActive(data.EmblemId > 0L);
            _emblemTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Data.GetEmblemPath(), true) as Texture;
            
            _isFinalMatchResetLabel.gameObject.SetActive(data.IsFinalMatchReset);
            
            // State runs before the line setup: for Lose cells the whole object is greyed first
            // and the line sprite's color is then set back to white.
            SetupState();
            SetupLineVisible();
            
            // Every setup clears the mark; the controller turns it on afterwards, only for the
            // viewer's own cell.
            SetYouMarkVisible(false);
        }
        
        /// <summary>
        /// 状態を反映.
        /// </summary>
        private void SetupState()
        {
            var state = Data.State;
            
            // At most one of these four plates is active, since each matches a different state.
            // The champion plate depends only on IsChampion and can show alongside any of them.
            _activePlate.SetActive(state == TournamentCellData.CellState.Active);
            _winPlate.SetActive(state == TournamentCellData.CellState.Win);
            _losePlate.SetActive(state == TournamentCellData.CellState.Lose);
            _loseByDefaultPlate.SetActive(state == TournamentCellData.CellState.LoseByDefault);
            _championPlate.SetActive(Data.IsChampion);
            
            switch (state)
            {
                // Blank and default-loss cells show neither emblem nor name, overriding the
                // visibility that Setup chose.
                case TournamentCellData.CellState.Blank:
                case TournamentCellData.CellState.LoseByDefault:
                    _emblemTexture.gameObject.SetActive(false);
                    _nameLabel.gameObject.SetActive(false);
                    break;
            }
            
            if (state == TournamentCellData.CellState.Lose)
            {
                UIManager.SetObjectToGrey(gameObject, true);
                
                var lineSprite = GetLineSprite();
                if (lineSprite != null)
                {
                    lineSprite.color = Color.white;
                }
            }
        }
        
        /// <summary>
        /// 線の表示をセットアップ.
        /// </summary>
        private void SetupLineVisible()
        {
            // Both lines are toggled so that only the one GetLineSprite picks stays active; for
            // terminal cells both are hidden before the early return.
            var lineSprite = GetLineSprite();
            _lineDownSprite.gameObject.SetActive(lineSprite == _lineDownSprite);
            _lineUpSprite.gameObject.SetActive(lineSprite == _lineUpSprite);
            
            if (lineSprite == null) return;

            var spriteName = DEFAULT_LINE_SPRITE_NAME;

            // Priority is Active, then pre-extra, then Win. For example, a pre-extra cell that won
            // gets WIN_PRE_EXTRA_LINE_SPRITE_NAME, a pre-extra cell in any other non-active state
            // gets PRE_EXTRA_LINE_SPRITE_NAME, and a non-pre-extra Lose or Blank cell keeps the
            // default.
            if (Data.State == TournamentCellData.CellState.Active)
            {
                spriteName = ACTIVE_LINE_SPRITE_NAME;
            }
            else if (Data.IsPreExtra)
            {
                spriteName = Data.State == TournamentCellData.CellState.Win ? WIN_PRE_EXTRA_LINE_SPRITE_NAME : PRE_EXTRA_LINE_SPRITE_NAME;
            }
            else if (Data.State == TournamentCellData.CellState.Win)
            {
                spriteName = WIN_LINE_SPRITE_NAME;
            }
            
            lineSprite.spriteName = spriteName;
        }

        /// <summary>
        /// 線の取得.
        /// </summary>
        /// <returns>線</returns>
        private UISprite GetLineSprite()
        {
            if (Data.IsTerminal)
            {
                return null;
            }

            // Any line type other than Down uses the up sprite.
            return Data.Line == TournamentCellData.LineType.Down ? _lineDownSprite : _lineUpSprite;
        }

        public void SetLineEndTransform(Transform lineEndTransform)
        {
            _lineEndTransform = lineEndTransform;
        }
        
        /// <summary>
        /// 線を更新.
        /// </summary>
        public void UpdateLine()
        {
            var lineSprite = GetLineSprite();
            if (lineSprite == null) return;

            // Both ends are in this cell's local space; the start is always the right connector.
            var lineStartPos = _rightConnectorTransform.localPosition;
            var lineEndPos = Vector3.zero;
            
            if (Data.IsPreExtra)
            {
                // Pre-extra lines stop halfway to the target in both axes, then reach 48 units
                // further in x. A start at x 100 with a target at x 300 ends at x 248.
                lineEndPos = (lineStartPos + transform.InverseTransformPoint(_lineEndTransform.position)) * 0.5f;
                lineEndPos.x += 48;
            }
            else
            {
                lineEndPos = transform.InverseTransformPoint(_lineEndTransform.position);
            }

            // The sprite is centred between the two ends. Width is the signed x span; height is
            // the absolute y span plus 14. A start at (100, 0) and an end at (300, -200) give
            // centre (200, -100), width 200 and height 214.
            lineSprite.transform.localPosition = (lineStartPos + lineEndPos) * 0.5f;
            lineSprite.width = (int)(lineEndPos.x - lineStartPos.x);
            lineSprite.height = (int)(Mathf.Abs(lineEndPos.y - lineStartPos.y) + 14);
        }

        /// <summary>
        /// 自分専用のマークを表示/非表示を切り替え.
        /// </summary>
        /// <param name="isVisible">表示有否.</param>
        public void SetYouMarkVisible(bool isVisible)
        {
            _youMark.SetActive(isVisible);

            if(isVisible)
            {
                // The label color is reset each time the mark is shown.
                _youMark.GetComponent<UILabel>().color = LabelDefine.TEXT_COLOR_NORMAL;
            }
        }
    }
}
