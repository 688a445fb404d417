/*
 * Success-or-failure record carried by API responses. A new one starts as Success, and the
 * ReturnError helpers build a Fail result holding a message.
 */
using System;
using Solbemex.Utils;

namespace PhoneBar.MotionAPI.Response
{
    public class ResponseResult
    {
        public enum ResponseResultEnum
        {
            Success,
            Fail
        }

        public ResponseResultEnum Result { get; set; }
        public string ErrorMessage { get; set; }
        public string InformationMessage { get; set; }

        public bool IsSuccessful()
        {
            return Result == ResponseResultEnum.Success;
        }

        public ResponseResult()
        {
            Result = ResponseResultEnum.Success;
        }

        public static ResponseResult ReturnError(string message)
        {
            return new ResponseResult { Result = ResponseResultEnum.Fail, ErrorMessage = message };
        }

        public static ResponseResult ReturnError(Exception e, string message = "")
        {
            // The ' - ' separator is added only when message is non-empty. For example, "Timeout"
            // gives "Timeout - " plus the exception text, while an empty message gives the
            // exception text alone.
            var msg = message + (string.IsNullOrEmpty(message) ? "" : " - ") + Exceptions.GetNestedExceptionMessage(e);
            return ReturnError(msg);
        }
    }
}
