/// <summary>
/// 서버 응답을 변환한 뒤 할 일
/// </summary>
public delegate void ActionAfterSuccessConvertData();
