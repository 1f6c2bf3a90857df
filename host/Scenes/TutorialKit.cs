// The host's tutorial pieces shared by the MainMenu and Game scenes: the TutorialManager and the pointing hand.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The guided tutorials' common objects: the TutorialManager singleton (dimming background,
    /// highlight layer, hint, hand) that the menu tutorials and the first chest lottery use, and
    /// the TutorialHandHandler, which maps a UI target seen by the UI camera into its own camera.
    /// </summary>
    internal static class TutorialKit
    {
        /// <summary>"TutorialManager" under the canvas: fade (inactive), highlight layer, hint (inactive), and the hand (inactive).</summary>
        public static TutorialManager Manager(Transform canvas, Camera uiCamera)
        {
            TutorialManager manager = ui<TutorialManager>("TutorialManager", canvas);
            Transform t = manager.transform;
            manager.BackgroundFade = inactive(ui("BackgroundFade", t, typeof(Image), typeof(Button))).GetComponent<Image>();
            manager.HighlightLayer = ui("HighlightLayer", t).transform;
            manager.TutorialHint = ui<RectTransform>("TutorialHint", t);
            manager.HintText = text("HintText", manager.TutorialHint);
            manager.UpperHintArrow = image("UpperHintArrow", manager.TutorialHint);
            manager.TutorialHint.gameObject.SetActive(false);

            TutorialHandHandler hand = Hand(obj("TutorialHand", null), uiCamera);
            hand.gameObject.SetActive(false);
            manager.TutorialHandHandler = hand;
            return manager;
        }

        /// <summary>A TutorialHandHandler on the object: the hand's camera, root (its Animator) and model.</summary>
        public static TutorialHandHandler Hand(GameObject go, Camera uiCamera)
        {
            TutorialHandHandler hand = go.AddComponent<TutorialHandHandler>();
            hand.uiCamera = uiCamera;
            hand.handCam = obj<Camera>("HandCamera", hand.transform);
            hand.handRoot = obj("HandRoot", hand.transform, typeof(Animator));
            hand.handModel = obj("HandModel", hand.handRoot.transform);
            return hand;
        }
    }
}
