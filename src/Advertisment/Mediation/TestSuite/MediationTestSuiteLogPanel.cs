/*
 * Keeps the latest ads-related debug log lines, newest first, in a scrolling label. It listens to
 * every log from the debug service but keeps only lines containing the ads tag. At most 50 lines
 * are held, and the label's height grows with the count.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.TestSuite
{
    public class MediationTestSuiteLogPanel : MonoBehaviour
    {
        [Inject] private readonly IDebugService _debugService;

        [SerializeField] private RectTransform _logLabelRectTransform;
        [SerializeField] private TextMeshProUGUI _logLabel;
        
        private List<string > _logList = new List<string>();

        public void Init()
        {
            // Called once from the test suite controller's Initialize; calling it again would add
            // a second handler and repeat every line.
            _debugService.OnLog += LogHandler;
        }

        private void LogHandler(string log)
        {
            if (!log.Contains("DEBUG_ADS"))
                return;
            
            // At the limit the oldest line, which is last because new lines go to the front, is
            // dropped before the new one is added, so the count stays at 50.
            if (_logList.Count == 50)
            {
                _logList.RemoveAt(_logList.Count - 1);
            }
            
            _logList.Insert(0, log);
            // The whole text is rebuilt from the list on every log line.
            string text = string.Empty;

            foreach (string logItem in _logList)
            {
                text += $"{logItem}\n";
            }

            _logLabel.text = text;

            // The height allows 38 units per line plus 10, e.g. 50 lines give 1910.
            _logLabelRectTransform.sizeDelta = new Vector2(_logLabelRectTransform.sizeDelta.x, _logList.Count * 38 + 10);
        }
    }
}
