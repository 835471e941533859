using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The six eggs in eggList order, with the tags CastRay reads.</summary>
        public static readonly string[] EggTags = { "Title0EggRed", "Title1EggPurple", "Title2EggYellow", "Title3EggGreen", "Title4EggBlue", "Title5EggBlack" };

        /// <summary>Scene 3: the egg select scene. The camera (size 9) shows the eggs in a row at
        /// x = -10, -6, ... 10, y = 0: screen points 240, 400, ... 1040 at y 360.</summary>
        static void Select()
        {
            Camera camera = Obj("Main Camera", null, 0, 0, "MainCamera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            camera.orthographicSize = 9;

            M_SelectUIManager select = Add<M_SelectUIManager>(Obj("SelectUIManager"));
            select.mainCamera = camera;
            select.magicLine2 = Obj("MagicLine2", null, 0, 3).transform;
            select.mulObject = Obj("MulObject", null, 0, -3);
            select.eggList = new GameObject[EggTags.Length];
            select.dragonImageList = new Sprite[EggTags.Length];
            for (int i = 0; i < EggTags.Length; i++)
            {
                GameObject egg = Obj("Egg" + i, null, -10 + 4 * i, 0, EggTags[i]);
                Add<SpriteRenderer>(egg).sprite = new Sprite(EggTags[i]);
                Add<CircleCollider2D>(egg);
                select.eggList[i] = egg;
                select.dragonImageList[i] = new Sprite("Dragon" + i);
            }

            Transform canvas = Ui("Canvas", null).transform;
            select.stageText = Label("StageText", canvas, "", 640, 680);
            select.selectText = Label("SelectText", canvas, "Choose your egg", 640, 600).gameObject;
            select.titleBottomUI = Ui("TitleBottomUI", canvas, 640, 100);
            Label("StartText", Button("StartButton", select.titleBottomUI.transform).transform, "START");
            select.backButton = Button("BackButton", canvas, 80, 640).gameObject;
            Label("BackText", select.backButton.transform, "BACK");

            select.gameExitPanel = Image("GameExitPanel", canvas, 640, 360, false).gameObject;
            select.gameExitText = Label("GameExitText", select.gameExitPanel.transform, "Quit the game?", 0, 60).transform;
            select.gameExitYes = Button("GameExitYes", select.gameExitPanel.transform, -80, -60).transform;
            select.gameExitNo = Button("GameExitNo", select.gameExitPanel.transform, 80, -60).transform;
            foreach (Transform t in new[] { select.gameExitText, select.gameExitYes, select.gameExitNo })
                t.localScale = Vector3.zero;

            select.fadeImage = Image("FadeImage", canvas, 640, 360);
            select.fadeImage.color = Color.black;
        }
    }
}
