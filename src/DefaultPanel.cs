/*
 * Game panel that is shown and hidden only by level messages.
 */
using Zalvivo;
using Zalvivo.UI;
using UnityEngine;

public class DefaultPanel : UIPanel
{
    private void Awake()
    {
        SollaVik.Messenger.AddListener<CUnloadLevel>(msg => base.Hide());
        SollaVik.Messenger.AddListener<NLevelLoaded>(msg => base.Show());

        base.Hide();
    }

    /// <summary>
    /// Empty, so outside Hide calls do nothing; only Awake and the CUnloadLevel listener hide it,
    /// through base.Hide.
    /// </summary>
    public override void Hide()
    {
    }

    public override void Focus()
    {
        BackButtonManager.state = BackButtonManager.State.GAME;
    }
}
