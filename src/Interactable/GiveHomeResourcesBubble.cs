/*
 * Adds a mail row to the resource bubble, read from its own six-entry Mail table at the base
 * Index. The row appears only when UseAllIncomeResourcesBonus for the mail sprite with 100 returns
 * other than 100.
 */
namespace Interactable
{
    public class GiveHomeResourcesBubble : GiveResourcesBubble
    {
        [UnityEngine.SerializeField]
        UnityEngine.Sprite MailIncom;
        private int[] Mail = { 0, 1, 2, 3, 4, 0};

        protected override void OnBubbleInfoUpdate(game.BubbleInfo info)
        {
            base.OnBubbleInfoUpdate(info);
            if (game.CLevelController.Instance.UseAllIncomeResourcesBonus(MailIncom, 100) != 100)
                OnBubbleInfoUpdateMail(info);
        }
        private void OnBubbleInfoUpdateMail(game.BubbleInfo info)
        {
            info.buildingSecondIncom = MailIncom;
            // Mail has six entries, so Values must not be longer or Index + 1 runs past Mail.
            info.nowSecondText = Mail[Index].ToString();
            if (self.CurrentState != null)
            {
                info.afterSecondText = Mail[Index + 1].ToString();
            }
        }
    }
}
