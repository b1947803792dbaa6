/*
 * Drives the fire-mode button: a click starts fire mode and marks its tutorial seen, and Refresh
 * sets the gauge and animator from unlock progress, or from the machine-gun ball count while on
 * fire.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit;
using OHM.UnityToolkit.UI;

public class FireModeButton : MonoBehaviour {

    [SerializeField] private UIIncrementableGauge gauge;
    [SerializeField] private Animator anim;
    [SerializeField] private Button button;
    [SerializeField] private GameObject tuto;

    private bool showTuto;

    public void Setup(AppController app) {
        button.onClick.AddListener(() => {
            app.coreGame.StartFireMode();
            showTuto = false;
            app.SetFireModeTutoSeen();
        });

       
      
        // Set only from saved state here; Refresh also requires a full gauge before showing it.
        showTuto = !app.WasFireModeTutoSeen();
    }

    public void Refresh(AppController appController) {
        var isOnFire = appController.coreGame.OnFire;

        

        float prog;
        if (isOnFire) {
            // During fire, progress is the ball count over the configured count, e.g. 15 of 30
            // gives 0.5; otherwise it is score over unlock score.
            prog = (float)appController.coreGame.MachineGunBallCount / appController.coreGame.coreDef.machineGunBallCount;
        } else {
            prog = (float)appController.coreGame.FireModeScore / appController.coreGame.CurrentFireModeDef.fireModeUnlockScore;
        }

        anim.SetBool("Fire", isOnFire);

        gauge.SetTargetValue(prog, 0);

        var isReady = prog >= 1;
        anim.SetBool("Ready", isReady);
        tuto.SetActive(isReady && showTuto);
    }


    public void SetFireMode(bool fireMode) {
        
    }
}
