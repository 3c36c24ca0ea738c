using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    public class MovieSubtitles : MonoBehaviour
    {
        private class SubtitlesData
        {
            public string Text { get; private set; }

            public int StartPositionTime { get; private set; }

            public int EndPositionTime { get; private set; }

            public SubtitlesData(string text, int startPositionTime, int endPositionTime)
            {
                Text = text;
                StartPositionTime = startPositionTime;
                EndPositionTime = endPositionTime;
            }
        }

        private enum eStateSubtitles
        {
            READY,
            WAIT_DISPLAY_START,
            WAIT_DISPLAY_END,
            FINISH
        }

        [SerializeField]
        private UILabel _labelMovieSubtitles;

        /// <summary>
        /// When subtitles are turned off in player prefs, the component destroys itself right away
        /// instead of playing.
        /// </summary>
        public void PlaySubtitles(string subtitlesCSV)
        {
            if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES))
            {
                Finish();
            }
            else
            {
                List<SubtitlesData> subtitlesDataList = ParseSubtitlesData(subtitlesCSV);
                gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"), true);
                _labelMovieSubtitles.gameObject.SetActive(value: true);
                StartCoroutine(ISubtitlesOnPlayMovie(subtitlesDataList));
            }
        }

        public void Finish()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// The CSV is read with its header row handled by the flag passed in. Each row needs text,
        /// start and end as integer seek positions. A short row or a non-numeric time throws here.
        /// </summary>
        private List<SubtitlesData> ParseSubtitlesData(string subtitlesCSV)
        {
            List<SubtitlesData> subtitles = new List<SubtitlesData>();
            foreach (ArrayList row in Cute.Utility.ConvertCSV(subtitlesCSV, true))
            {
                string[] fields = (string[])row.ToArray(typeof(string));
                string text = fields[0];
                int startPositionTime = int.Parse(fields[1]);
                int endPositionTime = int.Parse(fields[2]);
                subtitles.Add(new SubtitlesData(text, startPositionTime, endPositionTime));
            }
            return subtitles;
        }

        /// <summary>
        /// This state machine steps through the entries in order, one per frame at most while
        /// waiting. It shows an entry's text once the seek position passes its start and clears it
        /// once the position passes its end. Entries must be sorted by time: a seek past several
        /// entries shows each of them for a single frame. After the last entry the component
        /// destroys itself.
        /// </summary>
        private IEnumerator ISubtitlesOnPlayMovie(List<SubtitlesData> subtitlesDataList)
        {
            int index = 0;
            SubtitlesData data = null;
            eStateSubtitles state = eStateSubtitles.READY;
            _labelMovieSubtitles.text = string.Empty;
            while (true)
            {
                switch (state)
                {
                    case eStateSubtitles.READY:
                        if (index < subtitlesDataList.Count)
                        {
                            data = subtitlesDataList[index];
                            state = eStateSubtitles.WAIT_DISPLAY_START;
                        }
                        else
                        {
                            state = eStateSubtitles.FINISH;
                        }
                        // Continue re-runs the switch in the same frame, so a finished entry can
                        // move to the next one without waiting a frame.
                        continue;
                    case eStateSubtitles.WAIT_DISPLAY_START:
                        if (Cute.Toolbox.MovieManager.GetSeekPosition() > data.StartPositionTime)
                        {
                            _labelMovieSubtitles.text = data.Text;
                            state = eStateSubtitles.WAIT_DISPLAY_END;
                            continue;
                        }
                        break;
                    case eStateSubtitles.WAIT_DISPLAY_END:
                        if (Cute.Toolbox.MovieManager.GetSeekPosition() > data.EndPositionTime)
                        {
                            _labelMovieSubtitles.text = string.Empty;
                            state = eStateSubtitles.READY;
                            index++;
                            continue;
                        }
                        break;
                    case eStateSubtitles.FINISH:
                        break;
                }
                if (state == eStateSubtitles.FINISH)
                {
                    break;
                }
                yield return null;
            }
            Finish();
        }
    }
}
