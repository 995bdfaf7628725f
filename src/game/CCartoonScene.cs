/*
 * Plays a cutscene as a run of child frames, one translated caption each, advancing when a timer
 * runs out or the mouse is released. Child i is the frame for strings[i], so there must be at
 * least as many children as strings. After the last caption it either enables the chained cartoon
 * and disables itself, or loads the scene name stored in the profile.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;


namespace game
{
    public class CCartoonScene : MonoBehaviour
    {

        public float single_string_time = 10f;
		string next_scene;
        public List<string> strings;
		public List<bool> isSoftMusic = new List<bool>();
		List<GameObject> scenes = new List<GameObject>();
		Text outText;
		int current_string;
		float timer;

		public CCartoonScene NextCartoon;
		private bool isNextSceneActive;

		void Start () {
			next_scene = ProfileManager.GetString("AfterCartooneScene", "");
			translateStrings();
			// The caption is the child named "Text" of the first Canvas found in this object's own
			// scene.
			outText = FindObjectsOfType<Canvas>().First(c => c.gameObject.scene == gameObject.scene).transform.Find("Text").GetComponent<Text>();
			for (int i = 0; i < strings.Count; i++) {
				scenes.Add(transform.GetChild(i).gameObject);
				scenes[i].SetActive(false);
			}
			if (strings.Count > 0) {
				current_string = 0;
				outText.text = strings[current_string];
				scenes[current_string].SetActive(true);
				timer = 0f;
			}
		}

		private void translateStrings()
		{
			for (int i = 0; i < strings.Count; i++)
				strings[i] = TextReplaceController.GetTextByKey(strings[i]);
		}

		void Update () {
			timer += Time.deltaTime;
			if (timer >= single_string_time || Input.GetMouseButtonUp(0))
				nextScene();
		}

		public void showNextScene()
		{
			outText.text = "";
			if (!gameObject.activeSelf) return;
			// Update keeps calling nextScene every frame once the captions run out, because the
			// timer is no longer reset. This flag lets the scene change start only once.
			if (isNextSceneActive)
				return;

			isNextSceneActive = true;

			if (NextCartoon)
			{
				showNextCartoon();
			}
			else
			{
				SceneManager.Instance.MoveToScene(next_scene);
			}
		}

		void showNextCartoon()
		{
			if (!NextCartoon) return;

			NextCartoon.gameObject.SetActive(true);
			gameObject.SetActive(false);
		}

		public void nextScene()
		{
			current_string++;
			// Every frame already passed moves 3 units further along z on each step and gets a
			// "Next" trigger. After three steps, frame 0 has moved 9 units.
			for (int i = 0; i < current_string && i < scenes.Count; i++)
			{
				scenes[i].transform.position += Vector3.forward * 3;
				Animator anim = scenes[i].GetComponent<Animator>();
				if (anim)
					anim.SetTrigger("Next");
			}
			if (current_string < strings.Count)
			{
				scenes[current_string].SetActive(true);
				outText.text = strings[current_string];
				timer = 0f;
			}
			else
				showNextScene();
		}

	}
}
